// The start program's scene: plays Unity's part. It builds in code the objects, names and
// inspector values that the scripts in src/ expect, with blank placeholder textures and clips,
// runs frames of game time on the engine stand-in and turns typed commands into the player's
// input.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Keeps the built objects in readonly fields so that Run and Screen can reach them. The
/// constructor resets the engine first, so each new Scene starts from an empty scene with time and
/// input at zero.
/// </summary>
public class Scene
{
    /// <summary>
    /// Engine.FixedStep is also 0.02, so each frame runs FixedUpdate exactly once, and Wait(1) runs
    /// 50 frames.
    /// </summary>
    public const float FrameTime = 0.02f;

    public readonly DanceController game;
    public readonly Move ball;
    public readonly GetTexture lamp;
    public readonly LightTurner lightSwitch;
    public readonly hud_down hud;
    /// <summary>
    /// A single instance is handed to both Move and Starfield1, so a texture that either script
    /// puts on it shows up in Screen's stars entries.
    /// </summary>
    public readonly Material starsMaterial = new Material { name = "Stars" };
    public readonly GameObject canvas, dancer, top, floor;
    public readonly Text tutorialText;

    public Scene()
    {
        // This must come before any Make, because Reset empties GameObject.scene and would drop
        // any object made earlier.
        Engine.Reset();
        Make("AdmobManager").AddComponent<AdmobManager>();
        Make("GoogleAnalytics").AddComponent<GoogleAnalyticsV4>();
        Make("AdmobVNTISInterstitialObject").AddComponent<AdmobVNTIS_Interstitial>();

        // Prefabs lie under an inactive root, so only their clones take part in the scene.
        GameObject prefabs = Make("Prefabs", null, 0, false);
        // Its parent is inactive, so the source's SpriteRenderer is left out of Screen's arrow
        // list and its behaviours get no frames. A clone made by Instantiate has no parent and is
        // active.
        GameObject rawSource = Make("RawSource", prefabs);
        rawSource.AddComponent<SpriteRenderer>();
        rawSource.AddComponent<Animator>();

        // Engine.Frame calls behaviours in the order objects were made and then in the order
        // components were added. Reordering a Make or an AddComponent here changes which script
        // runs first in each frame.
        GameObject sphere = Make("Sphere");
        sphere.AddComponent<Animator>();
        sphere.AddComponent<MeshRenderer>().material = new Material { name = "Ball" };
        sphere.AddComponent<AudioSource>();
        // This creates five clips named track_1 to track_5, each with length 3. Screen reads the
        // current one through ball.audio.clip.
        sphere.AddComponent<SoundController>().list_audio = Enumerable.Range(1, 5).Select(i => new AudioClip { name = "track_" + i, length = 3 }).ToList();
        ball = sphere.AddComponent<Move>();
        // Each call gives five textures named after the kind; for example, Textures("ball") gives
        // ball_1 to ball_5.
        ball.list_ballTextures = Textures("ball");
        ball.list_wallsTextures = Textures("walls");
        ball.list_floorTextures = Textures("floor");
        ball.list_starsTextures = Textures("stars");
        ball.starsMaterial = starsMaterial;
        top = Make("Top");
        top.AddComponent<MeshRenderer>().material = new Material { name = "Top" };
        floor = Make("Floor");
        floor.AddComponent<MeshRenderer>().material = new Material { name = "Floor" };
        Make("Starfield").AddComponent<Starfield1>().starsMaterial = starsMaterial;

        GameObject lampObject = Make("Lamp");
        lampObject.AddComponent<MeshRenderer>().material = new Material { name = "Lamp" };
        lamp = lampObject.AddComponent<GetTexture>();
        lamp.circle = Make("Circle", lampObject);
        lamp.circle.AddComponent<Light>();
        lightSwitch = Make("LightSwitch").AddComponent<LightTurner>();
        // Screen prints this light's enabled flag as on or off.
        lightSwitch.lightLeftWall = Make("WallLight").AddComponent<Light>();
        lightSwitch.material = new Material { name = "Wall" };

        dancer = Make("Dancer");
        dancer.tag = "Player";
        dancer.AddComponent<Collider>();

        // The trigger that the dancer walks into lies right of her default point.
        game = Make("Game", null, 3).AddComponent<DanceController>();
        game.moveScript = ball;
        // The list holds 22 targets of 100·i² for i from 0 to 21. For example, i = 3 gives 900 and
        // i = 21 gives 44100.
        game.list_LevelPointsTarget = Enumerable.Range(0, 22).Select(i => 100 * i * i).ToList();
        game.goPos0 = Make("Pos0", null, -6);
        game.goPos1 = Make("Pos1", null, 0);
        // This point sits at x = 3, the same as the Game trigger, so after a bump the dancer
        // stands at Pos2's x.
        game.goPos2 = Make("Pos2", null, 3);
        game.goPos3 = Make("Pos3", null, 8);
        game.goRawsParent = Make("Raws");
        game.goRawSource = rawSource;
        game.animatorGirl = dancer.AddComponent<Animator>();
        game.speedMove = 2;
        game.allowedDistanceForRightSwipe = 0.8f;
        game.maxPointReward = 100;
        game.mrDisr = 0.4f;
        game.goDancer = dancer;
        game.goDefaultPlayerPoint = Make("DancerPoint");

        // Panel reads this field, so it must be set before the first Panel call. A panel made
        // earlier would have no parent and would drop out of Screen's shown list.
        canvas = Make("Canvas");
        // Menu and LevelBar are the only panels active at start; every other panel begins hidden.
        game.goMenu = Panel("Menu", true);
        game.goLevelBar = Panel("LevelBar", true);
        game.textCurrentLevel = Make("LevelText", game.goLevelBar).AddComponent<Text>();
        game.textCurrentLevel.text = "0";
        game.scrollbarLevel = Make("LevelScrollbar", game.goLevelBar).AddComponent<Scrollbar>();
        game.textScore = Make("Score", canvas).AddComponent<Text>();
        game.textScore.text = "Score: 0";
        // The timer starts inactive, so Screen leaves out its timer part until something activates
        // this object.
        game.goTextTimer = Make("Timer", canvas, 0, false);
        game.goTextTimer.AddComponent<Text>().text = "20";
        game.UI_ActionPanel = Panel("ActionPanel");
        game.goLife = Make("Lifes", canvas, 0, false);
        // The lives are children of Lifes, not of the canvas, so they never appear in the shown
        // list. Screen counts them separately instead.
        game.list_Lifes = Enumerable.Range(1, 5).Select(i => Make("Life" + i, game.goLife)).ToList();
        game.list_Lifes.ForEach(life => life.AddComponent<Animator>());
        game.goYouLoose = Panel("LosePanel");
        // The menu command presses hud.ShowMenu only while this lose panel is on screen.
        hud = game.goYouLoose.AddComponent<hud_down>();
        hud.goMenu = game.goMenu;
        game.goTutorial = Panel("Tutorial");
        tutorialText = Make("TextTutorialInfo", game.goTutorial).AddComponent<Text>();
        game.goLevelUP = Panel("LevelUp");
        game.goSuccess = Panel("Success");
        game.goCool = Panel("Cool");
        game.goPerfect = Panel("Perfect");
        game.goTooEarly = Panel("TooEarly");
        game.goTooLate = Panel("TooLate");
        game.goWrongClick = Panel("Wrong");
        game.goBest = Panel("Best");
        game.SoundUnl = Panel("SoundUnlocked");
        game.RoomUnl = Panel("RoomUnlocked");
        game.FloorUnl = Panel("FloorUnlocked");
        game.goDecorationUnl = Panel("DecorationUnlocked");
        game.goBallUnl = Panel("BallUnlocked");
    }

    /// <summary>
    /// Every object lies on the x axis with y and z at 0. An object made inactive still stays in
    /// the scene list; it is only skipped by activeInHierarchy checks.
    /// </summary>
    static GameObject Make(string name, GameObject parent = null, float x = 0, bool active = true)
    {
        GameObject go = new GameObject(name);
        go.transform.parent = parent == null ? null : parent.transform;
        go.transform.position = new Vector3(x, 0, 0);
        go.SetActive(active);
        return go;
    }

    /// <summary>
    /// The Animator lets Screen list the panel among what is shown and lets Press read its last
    /// state. Panels start hidden unless active is passed as true.
    /// </summary>
    GameObject Panel(string name, bool active = false)
    {
        GameObject panel = Make(name, canvas, 0, active);
        panel.AddComponent<Animator>();
        return panel;
    }

    static List<Texture> Textures(string kind)
    {
        return Enumerable.Range(1, 5).Select(i => new Texture { name = kind + "_" + i }).ToList();
    }

    /// <summary>
    /// The time is rounded to a whole number of frames. For example, 1 second gives 50 frames, and
    /// 0.01 gives 0.5, which Math.Round takes to 0, so no frame runs. A zero or negative time runs
    /// nothing, and the loop stops early once the game quits.
    /// </summary>
    public void Wait(float seconds)
    {
        for (int i = (int)Math.Round(seconds / FrameTime); i > 0 && !Application.quitRequested; i--)
        {
            Engine.Frame(FrameTime);
        }
    }

    /// <summary>Does one typed command, then lets a frame pass (wait lets its own time pass).</summary>
    public void Run(string line)
    {
        // A blank line gives an empty array, so FirstOrDefault returns null and the command
        // returns without running a frame.
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        switch (words.FirstOrDefault())
        {
            case null:
                return;
            case "hero":
                Press(game.goMenu, game.StartGame);
                break;
            case "party":
                Press(game.goMenu, game.StartFree);
                break;
            case "menu":
                Press(game.goYouLoose, hud.ShowMenu);
                break;
            case "light":
                lightSwitch.SwitchTurner();
                break;
            case "room":
                ball.RefreshRoom();
                break;
            case "swipe":
                // The touch begins with its delta in this frame and ends in the frame run at the
                // bottom, so a swipe spans two frames. A missing number throws
                // IndexOutOfRangeException, which Main logs.
                Input.touches = new[] { new Touch { phase = TouchPhase.Began, deltaPosition = new Vector2(Number(words[1]), Number(words[2])) } };
                Engine.Frame(FrameTime);
                Input.touches = new[] { new Touch { phase = TouchPhase.Ended } };
                break;
            case "key":
                // Enum.Parse is case-sensitive here, so only A, S, D and Escape are accepted.
                // Engine.Frame clears the key after the frame that follows.
                Input.PressKey(Enum.Parse<KeyCode>(words[1]));
                break;
            case "hold":
            case "release":
                // Unlike touches, this flag is never cleared by a frame; it stays set until a
                // release command.
                Input.mouseButtonHeld = words[0] == "hold";
                break;
            case "wait":
                // The return skips the extra frame at the bottom, because Wait has already run its
                // frames.
                Wait(Number(words[1]));
                return;
            case "push":
                // Each word after the first is split at its first '='. For example, "push level=3
                // a=b=c" gives level → "3" and a → "b=c", with every value a string. A word
                // without '=' throws, and so does a repeated key.
                OneSignal.Deliver("push", words.Skip(1).Select(w => w.Split('=', 2)).ToDictionary(p => p[0], p => (object)p[1]));
                break;
            case "bump":
                // As physics would: she stands in the trigger, which is told of her collider.
                dancer.transform.position = game.transform.position;
                // SendMessage does nothing while Game is inactive, so a bump is then lost.
                game.gameObject.SendMessage("OnTriggerEnter", dancer.GetComponent<Collider>());
                break;
            case "hide":
                // The HUD's hide animation ends with an event that calls this by name.
                hud.gameObject.SendMessage("SetActiveFalse");
                break;
            default:
                // An unknown command returns without running a frame.
                Console.WriteLine("unknown command: " + line);
                return;
        }
        // Every handled command except wait ends with one frame. Touches are cleared afterwards,
        // so a touch lasts only the frame it was set for.
        Engine.Frame(FrameTime);
        Input.touches = new Touch[0];
    }

    static float Number(string text)
    {
        // The invariant culture makes a dot the decimal mark whatever the machine's locale.
        return float.Parse(text, CultureInfo.InvariantCulture);
    }

    /// <summary>A button can be pressed only while the panel that holds it is shown.</summary>
    static void Press(GameObject panel, Action button)
    {
        // A panel that has played Menu_Hide counts as gone even while it is still active.
        // Reactivating the panel clears lastPlayed again.
        if (panel.activeInHierarchy && panel.GetComponent<Animator>().lastPlayed != "Menu_Hide")
        {
            button();
        }
        else
        {
            Console.WriteLine("that button is not on the screen");
        }
    }

    /// <summary>A few lines of what the screen shows.</summary>
    public string Screen()
    {
        List<string> lines = new List<string>();
        string texts = game.textScore.text + " | level " + game.textCurrentLevel.text + " | bar " + game.scrollbarLevel.value.ToString("0.00", CultureInfo.InvariantCulture);
        if (game.goTextTimer.activeInHierarchy)
        {
            texts += " | timer " + game.goTextTimer.GetComponent<Text>().text;
        }
        lines.Add(texts);
        if (game.goTutorial.activeInHierarchy)
        {
            lines.Add("tutorial (" + game.goTutorial.GetComponent<Animator>().lastPlayed + "): " + tutorialText.text.Replace("\n", "/"));
        }
        // Only active Animators are found, so this lists the canvas's shown panels, each with its
        // last played state in parentheses. Score and Timer carry no Animator and never appear
        // here.
        string shown = "shown: " + string.Join(" ", UnityEngine.Object.FindObjectsOfType<Animator>().Where(a => a.transform.parent == canvas.transform).Select(a => a.gameObject.name + (a.lastPlayed == null ? "" : "(" + a.lastPlayed + ")")));
        if (game.goLife.activeInHierarchy)
        {
            // A life counts as kept until its Animator has played ArrowLifeMinus. For example, two
            // lost lives show as 3.
            shown += " | lives " + game.list_Lifes.Count(l => l.GetComponent<Animator>().lastPlayed != "ArrowLifeMinus");
        }
        lines.Add(shown);
        // These are the active SpriteRenderers, meaning clones of RawSource only. An arrow is
        // called green when its red channel is 0 and white otherwise.
        lines.Add("arrows: " + string.Join(", ", UnityEngine.Object.FindObjectsOfType<SpriteRenderer>().Select(r => string.Format(CultureInfo.InvariantCulture, "{0} x={1:0.00} {2}° {3}", r.gameObject.name, r.transform.position.x, r.transform.localEulerAngles.z, r.color.r == 0 ? "green" : "white"))));
        // The ?. operators keep this line from throwing before any texture or clip has been set;
        // such an entry just prints empty.
        lines.Add(string.Format(CultureInfo.InvariantCulture, "room: ball {0}, walls {1}, stars {2}/{3}, floor {4}/{5}, track {6} | ball speed {7} | light {8} | lamp {9} | dancer x={10:0.00} state {11}",
            ball.GetComponent<Renderer>().material.mainTexture?.name, starsMaterial.GetTexture("_Background")?.name, starsMaterial.GetTexture("_BigStars")?.name, starsMaterial.GetTexture("_SmallStars1")?.name,
            top.GetComponent<Renderer>().material.mainTexture?.name, floor.GetComponent<Renderer>().material.mainTexture?.name, ball.audio.clip?.name, ball.anim?.speed,
            lightSwitch.lightLeftWall.enabled ? "on" : "off", (Color32)lamp.GetComponent<MeshRenderer>().material.color, dancer.transform.position.x, game.animatorGirl.GetInteger("state")));
        return string.Join(Environment.NewLine, lines);
    }
}
