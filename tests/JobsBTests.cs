using System.Collections.Generic;
using System.Linq;
using Xunit;

// Jobs 5 (dialogs), 7 (shop) and 8 (money), played through the host on typed commands.
public class JobsBTests
{
    const string Win1 = "click DialogXButton;wait 0.3;click Stickerbomb/UpButton;show;click PlayButton;wait 1;ground -2 -2;wait 3;"
        + "key space;wait 1;ground 0 2;wait 3;click FinishedButton;wait 6;show;wait 6;show";
    static readonly string[] Rows = { "Timerbomb", "Remotebomb", "Stickerbomb", "LineTurret", "BlastTurret", "Sledgehammer",
        "SwingingMaul", "SpikeTrap", "Slime", "Wall" };

    static string Prefs(int difficulty, int unlocked = 10) =>
        "int\tLastUnlockedLevel\t" + unlocked + "\nstring\tOptions\t1*1*True*" + difficulty + "\n";

    static string[] Shows(string output) => output.Split("--- show").Skip(1).ToArray();

    static List<string> Values(string output, string prefix) =>
        output.Split('\n').Where(l => l.StartsWith(prefix)).Select(l => l.Substring(prefix.Length).Trim()).ToList();

    static string Money(string show) => Values(show, "text MoneyText: ").SingleOrDefault();

    static string Shown(string show) => Values(show, "dialog: ").SingleOrDefault();

    static string Visit(int level) => ";click InventoryExitButton;wait 2.5;click Level" + level + ";wait 3;show";

    [Fact]
    public void Dialogs_ConfirmationAndAlertFadeScaleAndRunTheirActions()
    {
        var s = Shows(HostRun.Run("wait 2;click Level1;wait 3;show;click DialogYesButton;show;wait 0.3;show;click PlayButton;show;"
            + "click DialogOKButton;wait 0.3;screen 1920 1080;click PlayButton;wait 0.3;show", Prefs(2, 1)));
        Assert.Equal("Do you want to play the Tutorial?", Shown(s[0]));
        Assert.Contains("dialog box: 267x67 alpha 1.00", s[0]);
        Assert.Contains("text DialogYesButton/Text: Yes", s[0]);
        Assert.Contains("dialog box: 267x67 alpha 0.", s[1]);
        Assert.Null(Shown(s[2]));
        Assert.Equal("Buy a sticker bomb first. You may first need to sell any other items you bought.", Shown(s[3]));
        Assert.Contains("dialog box: 316x80 alpha 0.", s[3]);
        Assert.Contains("text DialogOKButton/Text: OK", s[3]);
        Assert.Contains("dialog box: 474x120 alpha 1.00", s[4]);
    }

    [Fact]
    public void DialogQueue_OneShownFourQueued_DuplicateOfShownAndOverflowDropped()
    {
        var s = Shows(HostRun.Run("wait 2;click Level1;wait 3;click DialogYesButton;wait 0.3;click PlayButton;click PlayButton;"
            + "click Stickerbomb/UpButton;click PlayButton;click ExitButton;click ExitButton;click ExitButton;show;"
            + "click DialogOKButton;wait 0.3;show;click DialogOKButton;wait 0.3;show;click DialogOKButton;wait 0.3;show;"
            + "click DialogXButton;wait 0.3;show;click DialogYesButton;wait 0.3;show;wait 3;show", Prefs(2, 1)));
        var starts = new[] { "Buy a sticker bomb first.", "There is a goblin", "You can move", "Exit? This level", "Exit? This level" };
        for (int i = 0; i < 5; i++) Assert.StartsWith(starts[i], Shown(s[i]));
        Assert.Null(Shown(s[5]));
        Assert.DoesNotContain("Continue Button", s[5]);
        Assert.Contains("text Continue Button/Text: Continue", s[6]);
    }

    [Fact]
    public void Shop_BuysAndSellsTenItems_WallLimit_MinimiseMaximise_Exit_Play()
    {
        string cmds = "wait 2;click Level10;wait 3;show;" + string.Join(";", Rows.Select(r => "click " + r + "/UpButton;show")) + ";"
            + string.Join(";", Rows.Select(r => "click " + r + "/DownButton")) + ";show;"
            + string.Concat(Enumerable.Repeat("click Wall/UpButton;", 9)) + "show;click DialogOKButton;wait 0.3;click MinimizeButton;show;"
            + "click Title Text;show;click InventoryExitButton;wait 2.5;show;click Level10;wait 3;click Slime/UpButton;click PlayButton;show";
        var s = Shows(HostRun.Run(cmds, Prefs(0)));
        Assert.Equal(new[] { "6400", "6100", "5620", "5320", "4220", "3420", "2780", "2280", "1580", "1430", "1230", "6400", "4800" },
            s.Take(13).Select(x => Money(x)).Select(m => m.Substring(1, m.IndexOf(' ') - 1)));
        Assert.Equal(new[] { "1", "1/1", "1", "1", "1", "1", "1", "1", "1", "1/8" }, Enumerable.Range(1, 10).Select(i => Values(s[10], "text QuantityText" + i + ": ")[0]));
        Assert.Contains("text QuantityText2: 0/1", s[11]);
        Assert.Contains("text QuantityText10: 8/8", s[12]);
        Assert.Equal("You already have the maximum number of walls (8) for this level.", Shown(s[12]));
        Assert.Contains("sound: Error", s[12]);
        Assert.Null(Money(s[13]));
        Assert.Contains("text Title Text/Text: Shop", s[13]);
        Assert.Equal("$4800 remaining.", Money(s[14]));
        Assert.Contains("text Continue Button/Text: Continue", s[15]);
        Assert.Null(Money(s[16]));
        Assert.Contains("item: Slows anything on it.", s[16]);
    }

    [Fact]
    public void ShopLimitsBansAndHints_ByLevel()
    {
        string close = "click DialogOKButton;wait 0.3;";
        string cmds = "wait 2;click Level4;wait 3;show;click Stickerbomb/UpButton;show;" + close
            + "click Remotebomb/UpButton;click Remotebomb/UpButton;show" + Visit(7) + ";click LineTurret/UpButton;show;" + close
            + "click Remotebomb/UpButton;click Remotebomb/UpButton;click Timerbomb/UpButton;show;" + close
            + "click Timerbomb/UpButton;show;" + close + "click BlastTurret/UpButton;show" + Visit(9) + Visit(3)
            + string.Concat(Enumerable.Repeat(";click PlayButton;wait 1;key backspace;wait 1.5;show", 8));
        var s = Shows(HostRun.Run(cmds, Prefs(2)));
        Assert.Contains("text QuantityText3: 0/0", s[0]);
        Assert.Equal("No Sticker Bombs allowed in this level.", Shown(s[1]));
        Assert.Contains("sound: Error", s[1]);
        Assert.Equal("$650 remaining.", Money(s[1]));
        Assert.Equal("You already have 1 remote bomb. That is the maximum.", Shown(s[2]));
        Assert.Equal("$170 remaining.", Money(s[2]));
        Assert.Equal(new[] { "0/1", "0/1", "0/1", "0/0" }, Enumerable.Range(1, 4).Select(i => Values(s[3], "text QuantityText" + i + ": ")[0]));
        Assert.Equal("No Line Turrets allowed in this level.", Shown(s[4]));
        Assert.Equal("You already have 1 remote bomb. That is the maximum.", Shown(s[5]));
        Assert.Equal("You already have the maximum number of bombs (1) for this level.", Shown(s[6]));
        Assert.Equal("$770 remaining.", Money(s[6]));
        Assert.Null(Shown(s[7]));
        Assert.Contains("sound: Error", s[7]);
        Assert.Equal("$770 remaining.", Money(s[7]));
        Assert.StartsWith("From this level on you can quick save and load the game", Shown(s[8]));
        Assert.Equal(8, s.Skip(9).ToList().FindIndex(x => Shown(x) == "You can lower the difficulty to get more money in the Options menu."));
    }

    [Fact]
    public void Money_NoobDoublesStart_MedalRatesTheUndoubledAmount()
    {
        var s = Shows(HostRun.Run("wait 2;click Level1;wait 3;show;" + Win1, Prefs(0)));
        Assert.Equal("$2000 remaining.", Money(s[0]));
        Assert.Equal("$1700 remaining.", Money(s[1]));
        Assert.Contains("text LevelEndText: Enemies stopped. You won level 1!", s[2]);
        Assert.Equal("1", Values(s[2], "pref Progress = ").Single());
    }

    [Fact]
    public void StartingMoneyByLevelAndDifficulty_AndMedalRatingUndoesIt()
    {
        var expected = new[] {
            new[] { 2000, 1000, 1400, 1300, 1300, 1400, 2500, 2100, 2500, 6400 },
            new[] { 1500, 850, 1110, 1045, 1045, 1110, 1825, 1565, 1825, 4360 },
            new[] { 1000, 500, 700, 650, 650, 700, 1250, 1050, 1250, 3200 },
            new[] { 480, 300, 500, 650, 650, 600, 1050, 1000, 1100, 2900 },
            new[] { 300, 200, 400, 600, 500, 400, 800, 900, 950, 2550 } };
        var runs = Enumerable.Range(0, 5).AsParallel().AsOrdered().Select(d => Shows(HostRun.Run("wait 2;click Level1;wait 3;show;"
            + (d == 0 ? "click InventoryExitButton;wait 2.5;click Level2;wait 3;show" : Win1)
            + string.Concat(Enumerable.Range(3, 8).Select(Visit)), Prefs(d)))).ToList();
        for (int d = 0; d < 5; d++)
        {
            var money = runs[d].Select(x => Money(x)).Where(m => m != null).ToList();
            if (d > 0)
            {
                Assert.Equal("$" + (expected[d][0] - 300) + " remaining.", money[1]);
                Assert.Contains("text LevelEndText: Enemies stopped. You won level 1!", runs[d][2]);
                Assert.Equal("1", Values(runs[d][2], "pref Progress = ").Single());
                money.RemoveAt(1);
            }
            Assert.Equal(expected[d].Select(m => "$" + m + " remaining."), money);
        }
    }
}
