// The engine's part of the game: builds in code the scene that the Unity editor would hold, then runs its
// frames from commands read one a line, and after each prints what the screen shows.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public static class GameHost
{
    /// <summary>
    /// Seconds per frame, 0.02, so 50 frames make one second of game time; "wait 2" runs 100 of
    /// them.
    /// </summary>
    public const float FrameTime = 1 / 50f;
    public static GameManager Manager;

    /// <summary>
    /// How far the finger moves for each direction word of a swipe command: 200 pixels along one
    /// axis, from the (500, 500) start that Swipe uses.
    /// </summary>
    static readonly Dictionary<string, Vector2> Swipes = new Dictionary<string, Vector2>
    {
        ["up"] = new Vector2(0, 200),
        ["down"] = new Vector2(0, -200),
        ["left"] = new Vector2(-200, 0),
        ["right"] = new Vector2(200, 0)
    };

    static void Main()
    {
        Build();
        // "wait 0" rounds to zero waiting frames, so only the one frame that Run always adds is
        // run, and that frame calls Start on the scripts of the active objects.
        System.Console.Write(Run("wait 0"));
        string line;
        while ((line = System.Console.ReadLine()) != null)
        {
            System.Console.WriteLine("> " + line);
            System.Console.Write(Run(line));
        }
    }

    public static void Build()
    {
        // Drops the previous scene's objects, so Build can run again: the tests call it once per
        // test, and once more to act as a restart.
        Engine.NewScene();
        GameObject prefabs = new GameObject("Prefabs");
        // Inactive, so the arrow and background templates under it get no Start or Update and
        // FindObjectsOfType does not see them.
        prefabs.SetActive(false);
        GameObject arrow = Child(prefabs, "Arrow");
        arrow.AddComponent<SpriteRenderer>();
        arrow.AddComponent<Arrow>();

        GameObject manager = new GameObject("GameManager");
        Manager = manager.AddComponent<GameManager>();
        // Two PartyScene components on the same object, Beach with sortID 0 and Club with sortID
        // 1. Each gets one sprite, one background template and one song clip named after it.
        Party(manager, prefabs, 0, "Beach", 120, 3, 20);
        Party(manager, prefabs, 1, "Club", 140, 4, 24);
        Manager.ArrowPrefab = arrow;

        // Must be set before the first Panel call, because each panel is parented under it.
        Manager.GameParent = new GameObject("GameParent");
        // Panels are named after the states and start hidden. The <...> tags in their texts are
        // replaced while the game runs, as the tests' expected screens show.
        Panel("SPLASH", "ARROW PARTY - tap to start");
        Panel("MENU", "MENU - difficulty: <difficulty> - high score: <highscore>\n<music_legal>");
        Panel("GAME", "score: <score> - combo: <combo>");
        Panel("GAMEOVER", "GAME OVER - score: <score> - high score: <highscore>");
        GameObject shop = Panel("SHOP", "SHOP - coins_100: 0.99 - remove_ads: 2.99");
        shop.AddComponent<Shop>();
        Item(shop, "coins_100", true, 0.99f);
        Item(shop, "remove_ads", false, 2.99f);
        Manager.ShopCanvas = shop;
        Panel("SETTINGS", "SETTINGS");
        GameObject fade = Child(Manager.GameParent, "Fade");
        Manager.FadeAnim = fade.AddComponent<Animator>();
        // Engine.Frame turns a "Go" trigger on this animator into a call of SendGUIUpdate on each
        // script of the Fade object.
        Manager.FadeAnim.events["Go"] = "SendGUIUpdate";
        fade.AddComponent<FadeMessenger>();

        Manager.Pal = new GameObject("Pal");
        Manager.PalAnim = Manager.Pal.AddComponent<Animator>();
        // Placed sets only a height. The tests swipe arrows at about -2.8 to -2.95, just above the
        // Bar at -3.
        Manager.Music = Placed("Music", 5).gameObject.AddComponent<AudioSource>();
        Manager.Bar = Placed("Bar", -3);
        Manager.BarDistance = Placed("BarDistance", -2);
        new GameObject("Gestures").AddComponent<MiniGestureRecognizer>();
    }

    static void Party(GameObject manager, GameObject prefabs, int sortID, string name, float bpm, float arrowSpeed, float songLength)
    {
        PartyScene party = manager.AddComponent<PartyScene>();
        party.Name = name;
        party.sortID = sortID;
        party.bpm = bpm;
        party.arrowSpeed = arrowSpeed;
        party.Arrow = new[] { new Sprite { name = name + " arrow" } };
        party.Backgrounds = new[] { Child(prefabs, name + " background") };
        party.Music = new[] { new AudioClip { name = name + " song", length = songLength } };
        party.LegalBullshit = "Music: " + name + " song, a silent placeholder";
    }

    static GameObject Panel(string state, string text)
    {
        GameObject panel = Child(Manager.GameParent, state);
        panel.SetActive(false);
        panel.AddComponent<Text>().text = text;
        panel.AddComponent<TextUpdater>();
        return panel;
    }

    static void Item(GameObject shop, string itemID, bool consumable, float price)
    {
        ShopItem item = Child(shop, itemID).AddComponent<ShopItem>();
        item.itemID = itemID;
        item.consumable = consumable;
        item.price = price;
    }

    static GameObject Child(GameObject parent, string name)
    {
        GameObject child = new GameObject(name);
        child.transform.parent = parent.transform;
        return child;
    }

    static Transform Placed(string name, float height)
    {
        GameObject placed = new GameObject(name);
        placed.transform.position = new Vector3(0, height, 0);
        return placed.transform;
    }

    // A finger down, then up after the given move, a frame each.
    public static void Swipe(Vector2 move)
    {
        Vector2 start = new Vector2(500, 500);
        Input.touches = new[] { new Touch { phase = TouchPhase.Began, position = start } };
        Engine.Frame(FrameTime);
        Input.touches = new[] { new Touch { phase = TouchPhase.Ended, position = start + move } };
        Engine.Frame(FrameTime);
        // Cleared so the frames that follow see no finger. A tap is this same swipe with a zero
        // move.
        Input.touches = new Touch[0];
    }

    public static string Run(string command)
    {
        // Split drops repeated spaces, and an empty line has no first word, so it falls to the
        // default case.
        string[] words = command.Split(' ', System.StringSplitOptions.RemoveEmptyEntries);
        switch (words.FirstOrDefault())
        {
            case "tap":
                Swipe(new Vector2(0, 0));
                break;
            case "swipe":
                Swipe(Swipes[words[1]]);
                break;
            case "wait":
                // Converts seconds to frames: "wait 25" gives 25 / 0.02 = 1250 frames, before the
                // frame added at the end.
                for (int i = (int)System.Math.Round(float.Parse(words[1], CultureInfo.InvariantCulture) / FrameTime); i > 0; i--)
                    Engine.Frame(FrameTime);
                break;
            case "click":
                // What a button wired in the editor does: calls the GameManager's method with its int or string argument.
                object[] arguments = words.Skip(2).Select(word => int.TryParse(word, out int number) ? number : (object)word).ToArray();
                // Whole numbers become int arguments and other words stay strings, and GetMethod
                // matches public methods by those types. "click ChangeParty -1" calls
                // ChangeParty(int). A name with no matching overload leaves GetMethod null, and
                // then Invoke throws.
                typeof(GameManager).GetMethod(words[1], arguments.Select(argument => argument.GetType()).ToArray()).Invoke(Manager, arguments);
                Engine.Frame(FrameTime);
                break;
            case "buy":
                // The buy button of the shop's item with that id.
                Object.FindObjectsOfType<ShopItem>().First(item => item.itemID == words[1]).Purchase();
                // The purchase above finds only items under an active panel, so the shop must be
                // open, and First throws when no item has the id.
                Engine.Frame(FrameTime);
                break;
            default:
                return "unknown command\n";
        }
        // Each understood command ends with one more frame, so a tap or a swipe takes three frames
        // and a click two. The unknown case returns before any frame runs.
        Engine.Frame(FrameTime);
        return Screen();
    }

    static string Screen()
    {
        StringBuilder screen = new StringBuilder();
        // Only shown panels contribute, because GetComponentsInChildren skips inactive objects,
        // and disabled Text components are also left out. Lines follow the child order under
        // GameParent, then the arrows, then the playing song.
        foreach (Text text in Manager.GameParent.GetComponentsInChildren<Text>().Where(text => text.enabled))
            screen.AppendLine(text.text);
        foreach (Arrow arrow in Object.FindObjectsOfType<Arrow>())
            screen.AppendLine(System.FormattableString.Invariant($"arrow {arrow.GetDirection()} at height {arrow.transform.position.y:0.00}, {arrow.GetComponent<SpriteRenderer>().color}"));
        if (Manager.Music.isPlaying)
            screen.AppendLine("music: " + Manager.Music.clip.name);
        return screen.ToString();
    }
}
