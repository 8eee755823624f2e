using Xunit;

public class StartTests
{
    [Fact]
    public void J1_TheSplashGoesOnToTheLoginScreenWhenItsAnimationEnds()
    {
        using PlayerRun p = new PlayerRun();
        Assert.Contains("== splash ==", p.Screen);
        p.Expect("wait 1", "== splash ==");
        p.Expect("wait 2", "Iniciar sesión");
        Assert.Contains("== mainmenu ==", p.Screen);
    }
}
