/*
 * Drives scene loading, the UI panel manager, the menu's room carousel, the exit and game-over
 * buttons, phone ringing over music, the call portal and message card, text effects, and spinning
 * or filling loading widgets. All of it runs through the test engine's frames, input and scene
 * list. Scene and PanelName alias the global enums. Helpers build inactive objects, register
 * panels with a UIManager and attach components. Each test is an ordered script whose later checks
 * depend on state left by earlier steps, such as the active scene, Time.timeScale or the music
 * volume.
 */
using System;
using System.Collections.Generic;
using DialogueSystem;
using Fungus;
using Game.Data;
using Game.UI;
using Game.UI.Phone;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Scene = GlobalEnums.SceneName;
using PanelName = GlobalEnums.UIPanelName;

public class ScenesUiTests : EngineTest
{
    /// <summary>
    /// Reads the name of the scene SceneManager reports as active; tests compare it after stepping
    /// frames.
    /// </summary>
    private static string Active => SceneManager.GetActiveScene().name;

    /// <summary>
    /// Panels start inactive so a test can see the code under test switch them on.
    /// </summary>
    private static GameObject Inactive(string name)
    {
        var go = new GameObject(name);
        go.SetActive(false);
        return go;
    }

    // Each panel is named after its UIPanelName and kept under the manager.
    private static UIManager Ui(params GameObject[] panels) => Make<UIManager>("UI", u =>
    {
        foreach (GameObject p in panels)
        {
            p.transform.SetParent(u.transform);
            // Enum.Parse throws if an object's name is not a PanelName member, so the object names
            // double as enum keys.
            u.panels.Add(new UIManager.UIPanel { name = Enum.Parse<PanelName>(p.name), panelObject = p });
        }
    });

    private static T With<T>(GameObject go) where T : Component => go.AddComponent<T>();

    /// <summary>
    /// Compares each axis to three decimal places, so float drift from sine or parallax maths does
    /// not fail the check.
    /// </summary>
    private static void Near(Vector3 expected, Vector3 actual)
    {
        Assert.Equal(expected.x, actual.x, 3);
        Assert.Equal(expected.y, actual.y, 3);
        Assert.Equal(expected.z, actual.z, 3);
    }

    [Fact]
    public void SceneLoaderSetsTheStateFirstActivatesAfterTheMinimumTimeAndSetsUpEachScene()
    {
        GameManager gm = With<GameManager>(new GameObject("GM"));
        // With no SceneLoader present, GameManager still reaches HomeScene within one 0.25 s
        // frame.
        gm.LoadScene(Scene.HomeScene);
        Engine.Frame(0.25f);
        Assert.Equal("HomeScene", Active);

        GameStateManager state = With<GameStateManager>(new GameObject("State"));
        GameObject map = Inactive("MapPanel"), holo = Inactive("HologramPanel");
        Ui(map, holo);
        SceneLoader loader = Make<SceneLoader>("Loader", l => l.minimumLoadTime = 1f);
        var done = new List<Scene>();
        loader.OnSceneLoadComplete += s => done.Add(s);

        // With a loader present, the request sets currentScene immediately and starts loading. The
        // Explore request made while loading is dropped: done later lists ExploreScene once, from
        // its own separate request.
        gm.LoadScene(Scene.MapScene);
        Assert.Equal(Scene.MapScene, state.currentScene);
        Assert.True(loader.IsLoading());
        loader.LoadScene(Scene.ExploreScene);
        // The 1 s minimum holds the switch back. After five 0.25 s frames HomeScene is still
        // active; the sixth activates MapScene, raises the completion event and shows the map
        // panel.
        Engine.Frames(5, 0.25f);
        Assert.Equal("HomeScene", Active);
        Assert.Empty(done);
        Engine.Frame(0.25f);
        Assert.Equal("MapScene", Active);
        Assert.True(map.activeSelf);
        Assert.False(loader.IsLoading());

        // Each later load completes within six frames. Leaving MapScene hides its panel, and
        // HologramView02 shows the hologram panel.
        loader.LoadScene(Scene.ExploreScene);
        Engine.Frames(6, 0.25f);
        Assert.Equal("ExploreScene", Active);
        Assert.False(map.activeSelf);

        loader.LoadScene(Scene.HologramView02);
        Engine.Frames(6, 0.25f);
        Assert.True(holo.activeSelf);
        // done holds one entry per finished load, in order, and the state ends on the last scene.
        Assert.Equal(new[] { Scene.MapScene, Scene.ExploreScene, Scene.HologramView02 }, done);
        Assert.Equal(Scene.HologramView02, state.currentScene);
    }

    [Fact]
    public void UiManagerShowsRegisteredOrFoundPanelsPausesTimeAndWarnsOnMissingOnes()
    {
        // The pause panel is not registered: it is found by name, and still pauses.
        var pause = new GameObject("PausePanel");
        UIManager ui = Ui();

        // Showing the pause panel sets Time.timeScale to 0, and hiding it sets 1 again.
        ui.ShowUIPanel(PanelName.PausePanel, true);
        Assert.True(pause.activeSelf);
        Assert.True(ui.IsPanelActive(PanelName.PausePanel));
        Assert.Equal(0f, Time.timeScale);
        ui.ShowUIPanel(PanelName.PausePanel, false);
        Assert.False(ui.IsPanelActive(PanelName.PausePanel));
        Assert.Equal(1f, Time.timeScale);

        // An active MapPanel found by name still reads as inactive to IsPanelActive until
        // ShowUIPanel has been called for it.
        var found = new GameObject("MapPanel");
        Assert.False(ui.IsPanelActive(PanelName.MapPanel));
        ui.ShowUIPanel(PanelName.MapPanel, false);
        Assert.False(found.activeSelf);
        ui.ShowUIPanel(PanelName.MapPanel, true);
        Assert.True(found.activeSelf);
        Assert.True(ui.IsPanelActive(PanelName.MapPanel));

        // A panel that is neither registered nor found logs a not-registered warning and stays
        // reported as inactive.
        ui.ShowUIPanel(PanelName.TerminalPanel, true);
        Assert.Contains(logs, l => l.Contains("TerminalPanel not registered"));
        Assert.False(ui.IsPanelActive(PanelName.TerminalPanel));
    }

    [Fact]
    public void FrontRoomTakesKeysBetweenAnimationsAndOnlyItsParallaxFollowsTheMouse()
    {
        Engine.AddScene("Menu", null);
        Engine.AddScene("Street", null);
        Engine.AddScene("Room2Scene", null);
        With<GameManager>(new GameObject("GM"));
        var backgrounds = new GameObject("Backgrounds");
        // The 0.5 s clip length is the window in which further room keys are ignored.
        backgrounds.AddComponent<Animation>().clip = new AnimationClip { length = 0.5f };
        var layers = new Parallax[3];
        for (int i = 0; i < 3; i++)
        {
            // Copies the loop variable so the lambda sees this iteration's index.
            int index = i;
            SceneController room = Make<SceneController>("Room" + i, s => s.roomIndex = index, backgrounds.transform);
            room.gameObject.AddComponent<ActivateParallax>();
            layers[i] = Make<Parallax>("Layer", p => p.parallaxFactor = 0.5f, room.transform);
        }
        Make<MenuController>("Menu", m => m.backgroundsController = backgrounds);
        string Front() => backgrounds.transform.GetChild(0).name;
        // Press waits three 0.25 s frames, longer than the 0.5 s clip, so the next key is
        // accepted.
        void Press(KeyCode key) { Engine.PressKey(key); Engine.Frames(3, 0.25f); }

        // The mouse is 100 px right of (960, 540). With factor 0.5, the front room's layer moves
        // to −50 on x, while the other rooms' layers stay at zero.
        Engine.mousePosition = new Vector3(1060, 540);
        Engine.Frames(2, 0.25f);
        Near(new Vector3(-50, 0, 0), layers[0].transform.localPosition);
        Near(Vector3.zero, layers[1].transform.localPosition);

        // D brings Room1 to the front. A, pressed 0.25 s later, falls inside the clip and is
        // ignored.
        Engine.PressKey(KeyCode.D);
        Engine.Frame(0.25f);
        Assert.Equal("Room1", Front());
        Engine.PressKey(KeyCode.A);
        Engine.Frame(0.25f);
        Assert.Equal("Room1", Front());
        // Moving the mouse 100 px up shifts Room1's layer by −50 on y. Room0's layer keeps its
        // last offset because it is no longer in front.
        Engine.mousePosition = new Vector3(960, 640);
        Engine.Frame(0.25f);
        Near(new Vector3(0, -50, 0), layers[1].transform.localPosition);
        Near(new Vector3(-50, 0, 0), layers[0].transform.localPosition);

        // The arrow keys act like D and A, and A from Room0 wraps around to Room2.
        Press(KeyCode.RightArrow);
        Assert.Equal("Room2", Front());
        Press(KeyCode.LeftArrow);
        Assert.Equal("Room1", Front());
        Press(KeyCode.A);
        Assert.Equal("Room0", Front());
        Press(KeyCode.A);
        Assert.Equal("Room2", Front());

        // Escape deactivates the backgrounds object, which is switched back on before Return is
        // pressed.
        Press(KeyCode.Escape);
        Assert.False(backgrounds.activeSelf);
        backgrounds.SetActive(true);

        // Return loads HologramView within two frames.
        Engine.PressKey(KeyCode.Return);
        Engine.Frames(2);
        Assert.Equal("HologramView", Active);
    }

    [Fact]
    public void LeaveButtonFollowsItsFlagAndLoadsTheTargetScene()
    {
        GameManager gm = With<GameManager>(new GameObject("GM"));
        Button button = With<Button>(new GameObject("Leave"));
        HomeExitController exit = Make<HomeExitController>("Exit", h => { h.leaveButton = button; h.targetScene = Scene.MapScene; });
        // The button's interactable state follows requiredFlag every frame, both when it is set
        // and when it is cleared.
        Engine.Frame();
        Assert.False(button.interactable);
        gm.SetGameFlag(exit.requiredFlag, true);
        Engine.Frame();
        Assert.True(button.interactable);
        gm.SetGameFlag(exit.requiredFlag, false);
        Engine.Frame();
        Assert.False(button.interactable);

        // onClick.Invoke calls the listeners directly regardless of interactable, so the click
        // still loads targetScene.
        button.onClick.Invoke();
        Engine.Frame();
        Assert.Equal("MapScene", Active);
    }

    [Fact]
    public void GameOverRestartsOrQuitsAndDistrustEndsTheGame()
    {
        Button restart = With<Button>(new GameObject("Restart")), quit = With<Button>(new GameObject("Quit"));
        Make<GameOverUI>("GameOver", g => { g.restartButton = restart; g.quitButton = quit; g.mainMenuSceneName = "Menu"; });
        GameFlowHandler flow = Make<GameFlowHandler>("Flow");
        bool quitting = false;
        // Records whether the quit button raises Application.quitting.
        Application.quitting += () => quitting = true;
        Engine.Frame();

        quit.onClick.Invoke();
        Assert.True(quitting);
        restart.onClick.Invoke();
        Engine.Frame();
        Assert.Equal("Menu", Active);

        // A trusting decision logs "chose TRUST" and leaves Menu active; distrust loads GameOver.
        flow.FinalDecision(true);
        Engine.Frame();
        Assert.Equal("Menu", Active);
        Assert.Contains(logs, l => l.Contains("chose TRUST"));
        flow.FinalDecision(false);
        Engine.Frame();
        Assert.Equal("GameOver", Active);
    }

    [Fact]
    public void PhoneRingsOverFadedMusicRestoresItAndIgnoresRepeatsAndStrayStops()
    {
        GameObject home = Inactive("HomeMainPanel");
        UIManager ui = Ui(home);
        // fadeDuration 0.5 with 0.25 s frames lets the test see the music at half volume, 0.5, and
        // then silent.
        PhoneCallManager phone = Make<PhoneCallManager>("Phone", p => p.fadeDuration = 0.5f);
        phone.ringTone = new AudioClip();
        var custom = new AudioClip();
        AudioSource ring = phone.GetComponent<AudioSource>();
        AudioSource music = FungusManager.Instance.MusicManager.GetComponent<AudioSource>();

        // A clip passed in replaces the ring tone for this call.
        phone.StartRinging(custom);
        Assert.Same(custom, ring.clip);
        Assert.True(ring.isPlaying);
        Engine.Frame(0.25f);
        Assert.Equal(0.5f, music.volume, 3);
        Engine.Frame(0.25f);
        Assert.Equal(0f, music.volume);
        // Calling StartRinging while already ringing changes nothing, so the custom clip stays.
        phone.StartRinging();
        Assert.Same(custom, ring.clip);

        // Stopping fades the music back to 1 over the fade time. A second stop while not ringing
        // leaves the manually set 0.3 untouched.
        phone.StopRinging();
        Assert.False(ring.isPlaying);
        Engine.Frames(2, 0.25f);
        Assert.Equal(1f, music.volume);
        music.volume = 0.3f;
        phone.StopRinging();
        Engine.Frames(2, 0.25f);
        Assert.Equal(0.3f, music.volume);

        // With HomeMainPanel showing, ringing uses the default ringTone and plays, but the music
        // is not faded.
        ui.ShowUIPanel(PanelName.HomeMainPanel, true);
        phone.StartRinging();
        Assert.Same(phone.ringTone, ring.clip);
        Assert.True(ring.isPlaying);
        Engine.Frames(2, 0.25f);
        Assert.Equal(0.3f, music.volume);

        string called = null;
        phone.OnPhoneCallStarted += id => called = id;
        // ReportPlayerCall raises OnPhoneCallStarted with the given id.
        phone.ReportPlayerCall("npc_b");
        Assert.Equal("npc_b", called);
    }

    /// <summary>
    /// Builds a character; isUnknown and an empty nickname are the cases the portal and message
    /// card choose on.
    /// </summary>
    private static CharacterDataSO Character(string name, string nickname, Sprite icon, Sprite portrait, bool unknown = false)
    {
        var c = ScriptableObject.CreateInstance<CharacterDataSO>();
        c.characterName = name;
        c.nickname = nickname;
        c.phonePortalIcon = icon;
        c.defaultPortrait = portrait;
        c.isUnknown = unknown;
        return c;
    }

    private static T Widget<T>(string name) where T : Component => With<T>(new GameObject(name));

    [Fact]
    public void PhonePortalShowsTheCallerCountsTheCallAndEndsIt()
    {
        Image avatar = Widget<Image>("Avatar"), glow = Widget<Image>("Glow");
        Text name = Widget<Text>("Name"), status = Widget<Text>("Status"), timer = Widget<Text>("Timer");
        PhonePortalUI portal = Make<PhonePortalUI>("Portal", p =>
        {
            p.avatarImage = avatar; p.nameText = name; p.statusText = status; p.timerText = timer; p.highlightEffect = glow;
        });
        Sprite portrait = new Sprite(), icon = new Sprite();

        // Without a nickname, the full name and default portrait are shown.
        portal.Setup(Character("Lin Wei", "", null, portrait));
        Assert.Equal("Lin Wei", name.text);
        Assert.Same(portrait, avatar.sprite);
        Assert.Equal("Connected", status.text);
        // Thirteen 5 s frames count 65 s, shown as 01:05. After EndCall the timer stops advancing.
        Engine.Frames(13, 5f);
        Assert.Equal("01:05", timer.text);
        portal.EndCall();
        Assert.Equal("Call Ended", status.text);
        Engine.Frames(2, 5f);
        Assert.Equal("01:05", timer.text);

        // A nickname and phone portal icon take precedence over the name and portrait, and a new
        // Setup resets the timer to 00:00.
        portal.Setup(Character("Lin Wei", "Wei", icon, portrait));
        Assert.Equal("Wei", name.text);
        Assert.Same(icon, avatar.sprite);
        Assert.Equal("00:00", timer.text);
        // An unknown character shows a fixed caller label and hides the avatar.
        portal.Setup(Character("B", "", icon, portrait, unknown: true));
        Assert.Equal("Unknown Caller", name.text);
        Assert.False(avatar.gameObject.activeSelf);

        portal.SetHighlight(false);
        Assert.False(glow.gameObject.activeSelf);
        portal.SetHighlight(true);
        Assert.True(glow.gameObject.activeSelf);
    }

    [Fact]
    public void MessageCardShowsSenderAvatarContentTimeAndDate()
    {
        Image avatar = Widget<Image>("Avatar");
        Text sender = Widget<Text>("Sender"), content = Widget<Text>("Content"), time = Widget<Text>("Time"), date = Widget<Text>("Date");
        MessageCardUI card = Make<MessageCardUI>("Card", c =>
        {
            c.avatarImage = avatar; c.senderNameText = sender; c.contentText = content; c.timeText = time; c.dateText = date;
        });
        var message = ScriptableObject.CreateInstance<MessageDataSO>();
        message.sender = Character("B", "", null, null, unknown: true);
        message.content = "Don't trust him.";
        message.timeString = "23:41";
        message.dateString = "Day 3";

        card.Setup(message);
        // An unknown sender gets a fixed label and a hidden avatar, while content, time and date
        // are copied as given.
        Assert.Equal("Unknown Sender", sender.text);
        Assert.False(avatar.gameObject.activeSelf);
        Assert.Equal("Don't trust him.", content.text);
        Assert.Equal("23:41", time.text);
        Assert.Equal("Day 3", date.text);

        var portrait = new Sprite();
        message.sender = Character("Lin Wei", "", null, portrait);
        // A known sender shows the name and portrait and switches the avatar back on.
        card.Setup(message);
        Assert.Equal("Lin Wei", sender.text);
        Assert.True(avatar.gameObject.activeSelf);
        Assert.Same(portrait, avatar.sprite);
    }

    [Fact]
    public void TextEffectsShakeWaveGlitchBleedAndReset()
    {
        Text text = Widget<Text>("Line");
        var origin = new Vector3(10, 20, 0);
        text.rectTransform.localPosition = origin;
        var glitch = new Color(0, 1, 1);
        TextEffects effects = Make<TextEffects>("Effects", e => { e.targetText = text; e.glitchInterval = 0.25f; e.glitchColor = glitch; });
        // One frame first lets the component start; glitchInterval 0.25 matches the 0.25 s frame
        // step used below.
        Engine.Frame(0.25f);

        // Seeding the random generator makes the shake offsets repeatable. After 0.5 s the shake
        // ends and the text returns to its origin.
        UnityEngine.Random.InitState(7);
        effects.ApplyTextEffect(TextEffect.Shake);
        Assert.NotEqual(origin, text.rectTransform.localPosition);
        Engine.Frames(2, 0.25f);
        Assert.Equal(origin, text.rectTransform.localPosition);

        effects.ApplyTextEffect(TextEffect.Wave);
        for (int i = 0; i < 2; i++)
        {
            // The expected height uses Time.time read before the frame is stepped. 20 is the
            // origin's y, and x stays at 10.
            float expected = 20 + Mathf.Sin(Time.time * effects.waveFrequency) * effects.waveAmplitude;
            Engine.Frame(0.25f);
            Near(new Vector3(10, expected, 0), text.rectTransform.localPosition);
        }

        effects.ApplyTextEffect(TextEffect.Glitch);
        // Colours are sampled at apply time and after each 0.25 s frame. The expected sequence
        // holds glitchColor through the first frame, then alternates with white each frame.
        var seen = new List<Color> { text.color };
        for (int i = 0; i < 4; i++) { Engine.Frame(0.25f); seen.Add(text.color); }
        Assert.Equal(new[] { glitch, glitch, Color.white, glitch, Color.white }, seen);

        // Blood ends on red. After Wave has moved the text, None puts it back at the origin and
        // resets the colour to white.
        effects.ApplyTextEffect(TextEffect.Blood);
        Engine.Frames(2, 0.25f);
        Assert.Equal(Color.red, text.color);
        effects.ApplyTextEffect(TextEffect.Wave);
        Engine.Frame(0.25f);
        effects.ApplyTextEffect(TextEffect.None);
        Engine.Frame(0.25f);
        Assert.Equal(origin, text.rectTransform.localPosition);
        Assert.Equal(Color.white, text.color);
    }

    [Fact]
    public void SpinnersTurnAndBarsFillAndRestart()
    {
        // SimpleLoading turns clockwise at 100°/s: −50°, −110° and −170° after 0.5, 1.1 and 1.7 s,
        // read back as 310, 250 and 190.
        SimpleLoading clockwise = Make<SimpleLoading>("Spin", s => s.rotateSpeed = 100);
        // rotatetotate turns the other way at the same rate: 50, 110, 170.
        rotatetotate counter = Make<rotatetotate>("Spin2", s => s.rotateSpeed = 100);
        // simplerotate with speed 2 drops a fixed 72° each frame, whether the frame lasts 0.5 or
        // 0.6 s: 288, 216, 144.
        simplerotate stepper = Make<simplerotate>("Steps", s => s.rotateSpeed = 2);
        Image bar = Widget<Image>("Bar"), colorful = Widget<Image>("Colorful");
        // loadingbar at speed 1 reads 0.5, then full at 1.1 s, then back to 0 on the next frame.
        // loadingcolorful at speed 2 reads 1, 0, 1.
        loadingbar barFill = With<loadingbar>(bar.gameObject);
        barFill.speed = 1;
        With<loadingcolorful>(colorful.gameObject).speed = 2;
        var arrowObject = new GameObject("Arrow", typeof(Animator));
        Arrow arrow = With<Arrow>(arrowObject);
        arrowObject.GetComponent<Animator>().SetBool("Click", true);

        var angles = new List<(float, float, float, float, float)>();
        foreach (float dt in new[] { 0.5f, 0.6f, 0.6f })
        {
            Engine.Frame(dt);
            angles.Add((clockwise.transform.localEulerAngles.z, counter.transform.localEulerAngles.z,
                stepper.transform.localEulerAngles.z, bar.fillAmount, colorful.fillAmount));
        }
        void Check((float, float, float, float, float) expected, (float, float, float, float, float) actual)
        {
            Assert.Equal(expected.Item1, actual.Item1, 2);
            Assert.Equal(expected.Item2, actual.Item2, 2);
            Assert.Equal(expected.Item3, actual.Item3, 2);
            Assert.Equal(expected.Item4, actual.Item4, 3);
            Assert.Equal(expected.Item5, actual.Item5, 3);
        }
        Check((310, 50, 288, 0.5f, 1), angles[0]);
        Check((250, 110, 216, 1, 0), angles[1]);
        Check((190, 170, 144, 0, 1), angles[2]);

        // Click was set true above, so animEnd can be seen clearing it.
        arrow.animEnd();
        Assert.False(arrowObject.GetComponent<Animator>().GetBool("Click"));
    }
}
