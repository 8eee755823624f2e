// The main menu's menus: unit index, options, search, students.
public static partial class Scenes
{
    static void IndexPart(Menus m) { }
    static void OptionsPart(Menus m) { }
    static void SearchPart(Menus m) { }
    static void StudentsPart(Menus m) { }
}
