/*
 * Drives the game through GameHost's text commands and checks the printed screens, PlayerPrefs,
 * the console log and the scripts' state. The constructor clears the in-memory PlayerPrefs and
 * rebuilds the scene, so each test starts at the splash with no saved selection or high score
 * unless it sets them. Lowest and ArrowAt step frames until the lowest arrow not in its outro
 * reaches a height, and SwipeAs then swipes in that arrow's direction through Run. Log checks
 * point Console output at a StringWriter, which is where the stub's Debug.Log writes.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The engine's state is static: these tests run one at a time, each in a new scene.
public class GameTests
{
    public GameTests()
    {
        PlayerPrefs.DeleteAll();
        GameHost.Build();
    }

    static Arrow Lowest()
    {
        // Arrows in their outro are skipped, so an arrow that was hit or missed stops counting.
        // Returns null when no other arrow exists.
        return Object.FindObjectsOfType<Arrow>().Where(arrow => !arrow.outro).OrderBy(arrow => arrow.transform.position.y).FirstOrDefault();
    }

    static Arrow ArrowAt(float height)
    {
        // Steps frames directly, printing nothing, and returns the first time the lowest arrow is
        // at or below the height.
        while (Lowest() == null || Lowest().transform.position.y > height)
            Engine.Frame(GameHost.FrameTime);
        return Lowest();
    }

    static string SwipeAs(Arrow arrow)
    {
        // The direction's name in lower case is a Swipes key: Left gives "swipe left".
        return GameHost.Run("swipe " + arrow.GetDirection().ToString().ToLower());
    }

    // The arrow's colour, without the alpha of its fading out.
    static Color ColorOf(Arrow arrow)
    {
        Color color = arrow.GetComponent<SpriteRenderer>().color;
        color.a = 1;
        return color;
    }

    static StringWriter CaptureLog()
    {
        StringWriter log = new StringWriter();
        System.Console.SetOut(log);
        return log;
    }

    [Fact]
    public void StartShowsTheSplashWithTheSavedPartysMusic_AndATapOpensTheMenu()
    {
        // Set before the first frame, so it is in place when the scripts start. 1 is the Club
        // party's sortID.
        PlayerPrefs.SetInt("SelectedParty", 1);
        string splash = GameHost.Run("wait 0");
        Assert.Contains("tap to start", splash);
        Assert.Contains("music: Club song", splash);

        string menu = GameHost.Run("tap");
        // The newline separates the menu line from the selected party's music notice.
        Assert.Contains("MENU - difficulty: EASY - high score: 0\nMusic: Club song", menu);
        Assert.DoesNotContain("tap to start", menu);
    }

    [Fact]
    public void ChangePartyAndChangeDiffStopAtBothEnds()
    {
        GameHost.Run("tap");
        // From Beach a step down still plays Beach, and two steps up then end on Club.
        Assert.Contains("music: Beach song", GameHost.Run("click ChangeParty -1"));
        GameHost.Run("click ChangeParty 1");
        string club = GameHost.Run("click ChangeParty 1");
        Assert.Contains("Music: Club song, a silent placeholder", club);
        Assert.Contains("music: Club song", club);

        Assert.Contains("difficulty: EASY", GameHost.Run("click ChangeDiff -1"));
        for (int i = 0; i < 4; i++)
            GameHost.Run("click ChangeDiff 1");
        // After four steps up from EASY, a fifth still shows ANOTHER.
        Assert.Contains("difficulty: ANOTHER", GameHost.Run("click ChangeDiff 1"));
    }

    [Fact]
    public void ASwipeInTheArrowsDirectionAtTheBarIsAHit_AWrongOneFarOrMissedArrowEndsTheCombo()
    {
        GameHost.Run("tap");
        GameHost.Run("click StartGame");
        // This height is 0.2 above the Bar at -3.
        Arrow hit = ArrowAt(-2.8f);
        Assert.Contains("combo: 1", SwipeAs(hit));
        // A hit turns the arrow green and sets the pal's trigger named after its direction.
        Assert.Equal(new Color(0.25f, 1, 0.25f, 1), ColorOf(hit));
        Assert.Equal(hit.GetDirection().ToString(), GameHost.Manager.PalAnim.triggers.Last());

        Arrow far = Lowest();
        // The next arrow is still far above the bar, so this swipe breaks the combo and turns the
        // arrow red.
        Assert.Contains("combo: 0", SwipeAs(far));
        Assert.Equal(new Color(1, 0.25f, 0.25f, 1), ColorOf(far));

        SwipeAs(ArrowAt(-2.8f));
        Arrow wrong = ArrowAt(-2.8f);
        // Picks any direction other than the arrow's: Right for a Left arrow, Left for all the
        // others.
        MiniGestureRecognizer.SwipeDirection other = wrong.GetDirection() == MiniGestureRecognizer.SwipeDirection.Left ? MiniGestureRecognizer.SwipeDirection.Right : MiniGestureRecognizer.SwipeDirection.Left;
        Assert.Contains("combo: 0", GameHost.Run("swipe " + other.ToString().ToLower()));
        Assert.Equal(new Color(1, 0.25f, 0.25f, 1), ColorOf(wrong));

        SwipeAs(ArrowAt(-2.8f));
        // The first hit of a combo scores nothing; the next one, almost on the bar, scores nearly 100.
        SwipeAs(ArrowAt(-2.95f));
        Arrow missed = Lowest();
        // With no swipe, frames run until the arrow enters its outro unanswered.
        while (!missed.outro)
            Engine.Frame(GameHost.FrameTime);
        string screen = GameHost.Run("wait 0");
        Assert.Contains("combo: 0", screen);
        // The first "score: " on the screen belongs to the game panel, so this reads the running
        // score.
        int score = int.Parse(screen.Split("score: ")[1].Split(' ')[0]);
        Assert.InRange(score, 95, 100);
    }

    [Fact]
    public void TheSongsEndLeadsToGameOver_WithTheHighScoreKeptAfterARestart()
    {
        GameHost.Run("tap");
        GameHost.Run("click StartGame");
        SwipeAs(ArrowAt(-2.5f));
        SwipeAs(ArrowAt(-2.5f));
        // 25 seconds outlast either song (20 and 24 seconds), which ends the game.
        string over = GameHost.Run("wait 25");
        int highScore = PlayerPrefs.GetInt("LocalHighScore");
        Assert.True(highScore > 0);
        Assert.Contains("GAME OVER - score: " + highScore + " - high score: " + highScore, over);

        // Rebuilding without DeleteAll keeps the in-memory PlayerPrefs, just as a restart keeps
        // the saved ones.
        GameHost.Build();
        Assert.Contains("high score: " + highScore, GameHost.Run("tap"));
    }

    [Fact]
    public void SetStateShowsTheNamedScreen_AndAnUnknownNameOnlyLogsAnError()
    {
        GameHost.Run("tap");
        Assert.Contains("SETTINGS", GameHost.Run("click SetState SETTINGS"));
        StringWriter log = CaptureLog();
        string screen = GameHost.Run("click SetState SPLASH");
        Assert.Contains("Error: State doesnt exist!!!", log.ToString());
        Assert.Contains("SETTINGS", screen);
    }

    [Fact]
    public void GoBackToMenuClearsTheArrows()
    {
        GameHost.Run("tap");
        GameHost.Run("click StartGame");
        ArrowAt(0);
        Assert.Contains("MENU", GameHost.Run("click GoBackToMenu"));
        GameHost.Run("wait 2");
        Assert.Empty(Object.FindObjectsOfType<Arrow>());
    }

    [Fact]
    public void TheShopRegistersItsItems_AndEachPurchaseComesBackUnpaid()
    {
        GameHost.Run("tap");
        Assert.Contains("SHOP", GameHost.Run("click OpenShop"));
        StringWriter log = CaptureLog();
        GameHost.Run("buy coins_100");
        GameHost.Run("buy remove_ads");
        Assert.Contains("Purchase of coins_100 failed: PaymentDeclined", log.ToString());
        Assert.Contains("Purchase of remove_ads failed: PaymentDeclined", log.ToString());
        Assert.Contains("MENU", GameHost.Run("click CloseShop"));
    }

    [Fact]
    public void StraightSwipesRaiseTheirOwnDirection_AndAMoveOfOnePixelNone()
    {
        List<MiniGestureRecognizer.SwipeDirection> swipes = new List<MiniGestureRecognizer.SwipeDirection>();
        // Held in a variable so the same delegate can be removed afterwards, since the event is
        // static and outlives the scene.
        System.Action<MiniGestureRecognizer.SwipeDirection> record = swipes.Add;
        MiniGestureRecognizer.Swipe += record;
        foreach (string direction in new[] { "up", "down", "left", "right" })
            GameHost.Run("swipe " + direction);
        // Moves of one pixel are expected to raise no direction, so only the four straight swipes
        // appear in the list.
        GameHost.Swipe(new Vector2(0, 1));
        GameHost.Swipe(new Vector2(-1, 0));
        MiniGestureRecognizer.Swipe -= record;
        Assert.Equal(new[] { MiniGestureRecognizer.SwipeDirection.Up, MiniGestureRecognizer.SwipeDirection.Down, MiniGestureRecognizer.SwipeDirection.Left, MiniGestureRecognizer.SwipeDirection.Right }, swipes);
    }
}
