// Stand-in for ApiManager: GamesEndMenu imports it with `using static` but calls none of its members.
public static class ApiManager { }
