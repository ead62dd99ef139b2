/*
 * Builds the two scenes in code and wires their fields by hand. Register gives Host one builder
 * per scene name, and Host runs that builder when the scene loads. Each builder empties the shared
 * static lists, then creates the objects, their components and their links. Every button a player
 * can press is recorded in Buttons under its command name, with the action it runs and the pop-up
 * screen it sits on; Screens lists the pop-ups made by Screen. Shell reads these lists, and the
 * three static button fields, to route commands and print the state, so they always describe the
 * most recently built scene.
 */
using System;
using System.Collections.Generic;
using Assets;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// The host's part of the two scenes: what each one holds, with the fields wired as the
    /// engine's inspector would, and the buttons that a player can press.
    /// </summary>
    public static class Scenes
    {
        /// <summary>
        /// Side of one board cell in canvas units. The box prefabs are 0.9 of it (90), and Shell
        /// uses it to turn a row and column into a position: row 1, column 2 lies 200 to the right
        /// of and 100 below the board's position.
        /// </summary>
        public const float Cell = 100;

        /// <summary>A button: what it calls, and the screen it lies on (null: the scene's own).</summary>
        public record Press(GameObject Button, Action Click, GameObject Screen);

        /// <summary>
        /// One command name can map to several buttons ("restart" and "home" sit on both the failed
        /// and the pause screen), so each name holds a list and Shell takes the first one that is
        /// reachable.
        /// </summary>
        public static readonly Dictionary<string, List<Press>> Buttons = new Dictionary<string, List<Press>>();
        public static readonly List<GameObject> Screens = new List<GameObject>();
        /// <summary>
        /// Reassigned on every build of the scene that makes them; SoundButton is made in both
        /// scenes, so Shell can always read it once a scene is loaded.
        /// </summary>
        public static GameObject SoundButton, BombButton, NewBoxButton;

        /// <summary>
        /// Must run before either name is loaded, because Host looks up the builder by the scene's
        /// name.
        /// </summary>
        public static void Register()
        {
            Host.RegisterScene("Start", BuildStart);
            Host.RegisterScene("Game", BuildGame);
        }

        /// <summary>
        /// The cast assumes every GameObject carries a RectTransform. SetParent with false keeps
        /// the local values given here, and size sets both width and height.
        /// </summary>
        static GameObject Node(string name, GameObject parent = null, float x = 0, float y = 0, float size = 0)
        {
            var g = new GameObject(name);
            if (parent != null) g.transform.SetParent(parent.transform, false);
            g.transform.localPosition = new Vector3(x, y);
            ((RectTransform)g.transform).sizeDelta = new Vector2(size, size);
            return g;
        }

        /// <summary>
        /// The object is named after the command and its Press is appended; building the same
        /// command twice adds a second entry instead of replacing the first.
        /// </summary>
        static GameObject Button(string command, GameObject parent, Action click, GameObject screen = null)
        {
            var g = Node(command, parent);
            g.AddComponent<Button>();
            if (!Buttons.ContainsKey(command)) Buttons[command] = new List<Press>();
            Buttons[command].Add(new Press(g, click, screen));
            return g;
        }

        static Text Label(string name, GameObject parent) => Node(name, parent).AddComponent<Text>();

        /// <summary>
        /// The Image is what lets the pointer raycast hit the screen, so a screen can block touches
        /// to the board beneath it. Each screen is also listed so that BuildGame can hide them all.
        /// </summary>
        static GameObject Screen(string name, GameObject parent)
        {
            // A screen covers the whole canvas, so that the board under it takes no touch.
            var g = Node(name, parent, 0, 0, 10000);
            g.AddComponent<Image>();
            g.AddComponent<OpenScreen>();
            Screens.Add(g);
            return g;
        }

        /// <summary>
        /// The lists are static, so without this they would still hold the previous scene's
        /// destroyed objects, and Shell could route a command to them.
        /// </summary>
        static void Clear()
        {
            Buttons.Clear();
            Screens.Clear();
        }

        /// <summary>
        /// The lambda reads SoundButton only when clicked, so it reaches the EnablaDisableSound
        /// component that is added below, after the button already exists.
        /// </summary>
        static void AddSoundButton(GameObject parent)
        {
            SoundButton = Button("sound", parent, () => SoundButton.GetComponent<EnablaDisableSound>().ChangeSound());
            SoundButton.AddComponent<Image>();
            var sound = SoundButton.AddComponent<EnablaDisableSound>();
            sound.EnableSound = Resources.Load<Sprite>("UI/sound_on");
            sound.DisableSound = Resources.Load<Sprite>("UI/sound_off");
        }

        /// <summary>
        /// StartScreen gets an OpenScreen but is not made through Screen, so it stays out of
        /// Screens. Its buttons carry a null Screen and are reachable whenever no pop-up is open,
        /// which in this scene is always.
        /// </summary>
        static void BuildStart()
        {
            Clear();
            Node("RemoteLoadManager").AddComponent<RemoteLoadManager>();
            Node("FirebaseManager").AddComponent<FirebaseManager>();
            Node("AdManager").AddComponent<AdManager>();
            Node("LeaderboardManager").AddComponent<LeaderboardManager>();
            Node("EventSystem").AddComponent<EventSystem>();
            var navigation = Node("StartNavigationManager").AddComponent<StartNavigationManager>();
            var canvas = Node("Canvas");
            var screen = Node("StartScreen", canvas);
            screen.AddComponent<OpenScreen>();
            Button("play", screen, navigation.GoToGameScene);
            Button("rate", screen, navigation.GoToRateLink);
            Button("highscore", screen, navigation.GoToHighScore);
            Button("login", screen, navigation.LeaderboardLogin);
            Button("leaderboard", screen, navigation.LeaderboardShow);
            // A lambda, so LeaderboardManager.Instance is read at press time and not while the
            // scene is still being built.
            Button("logout", screen, () => LeaderboardManager.Instance.OnLogOut());
            AddSoundButton(screen);
        }

        static void BuildGame()
        {
            Clear();
            // The parent is inactive, so Host's scene load does not awaken the holder, box and
            // temp-box components. They serve only as templates handed to Board, BoxFactory and
            // GameManager.
            var prefabs = Node("Prefabs");
            prefabs.SetActive(false);
            var holder = Node("BoxHolder", prefabs, 0, 0, Cell);
            holder.AddComponent<Image>();
            holder.AddComponent<DropZone>();
            var box = Node("Box", prefabs, 0, 0, Cell * 0.9f);
            box.AddComponent<Image>();
            box.AddComponent<CanvasGroup>();
            var layout = box.AddComponent<LayoutElement>();
            // Preferred size 0.9 × 100 = 90 units, matching the box's sizeDelta.
            layout.preferredWidth = layout.preferredHeight = Cell * 0.9f;
            box.AddComponent<Button>();
            box.AddComponent<Box>();
            box.AddComponent<Draggable>();
            var tempBox = Node("TempBox", prefabs, 0, 0, Cell * 0.9f);
            tempBox.AddComponent<Image>();

            Node("EventSystem").AddComponent<EventSystem>();
            var canvas = Node("Canvas");
            // The board lies well above the slot: a box keeps the offset it was dragged with.
            var boardObject = Node("Board", canvas, -1.5f * Cell, 10 * Cell);
            var grid = boardObject.AddComponent<GridLayoutGroup>();
            grid.cellSize = new Vector2(Cell, Cell);
            // Shell lays out its printout by Board.ColumnCount and RowCount, and it finds a cell
            // at index row × ColumnCount + column among the board's children.
            grid.constraintCount = GameManager.ColumnCount;
            var board = boardObject.AddComponent<Board>();
            board.BoxHolder = holder;
            var tempBoard = Node("TempBoard", canvas);

            var factory = Node("BoxFactory", canvas).AddComponent<BoxFactory>();
            factory.CloneBox = box.GetComponent<Box>();
            factory.BoxHistory = new List<BoxHelper.BoxType>();
            // The chained assignment makes the factory field and Scenes.BombButton refer to the
            // same button object; NewBoxButton below is wired the same way.
            factory.BtnBombBox = BombButton = Button("bomb", canvas, factory.WantToBombBox);
            BombButton.AddComponent<StatusCounter>().CurrenPlayerPrefTags = GameHelper.PlayerPrefTags.BombBoxWaitTime;
            factory.BtnNewBox = NewBoxButton = Button("newbox", canvas, factory.WantToAnotherBox);
            NewBoxButton.AddComponent<StatusCounter>().CurrenPlayerPrefTags = GameHelper.PlayerPrefTags.NewBoxWaitTime;

            var bestBoxes = Node("BestBoxes", canvas);
            var levelBest = Node("LevelBestBox", bestBoxes);
            levelBest.AddComponent<Image>();
            // The order matters: BestBoxes is filled with the level box first and the game box
            // second, and Shell prints them in that order.
            levelBest.AddComponent<GetBestBox>().PlayerPrefTags = GameHelper.PlayerPrefTags.LevelBestBox;
            var gameBest = Node("GameBestBox", bestBoxes);
            gameBest.AddComponent<Image>();
            gameBest.AddComponent<GetBestBox>().PlayerPrefTags = GameHelper.PlayerPrefTags.GameBestBox;

            // The manager is created before the screens so that their buttons can bind its methods
            // as click actions.
            var manager = Node("GameManager").AddComponent<GameManager>();
            var completed = Screen("UILevelCompleted", canvas);
            var ui = completed.AddComponent<UILevelCompleted>();
            ui.LevelText = Label("Level", completed);
            ui.ScoreText = Label("Score", completed);
            Button("next", completed, manager.NextLevel, completed);
            var failed = Screen("UIFailed", canvas);
            failed.AddComponent<UIFailed>().ScoreText = Label("Score", failed);
            Button("restart", failed, manager.RestartGame, failed);
            Button("home", failed, manager.GoToStartScene, failed);
            var rate = Screen("UIRateScreen", canvas);
            var pause = Screen("UIPauseScreen", canvas);
            // Resume closes the pause screen by deactivating it directly, after playing the
            // manager's button sound.
            Button("resume", pause, () =>
            {
                manager.PlayUISoundEffectForButton();
                pause.SetActive(false);
            }, pause);
            Button("restart", pause, manager.RestartGame, pause);
            Button("home", pause, manager.GoToStartScene, pause);
            // With a null Screen, pause is reachable only while no pop-up is open.
            Button("pause", canvas, manager.GamePausedEffect);
            AddSoundButton(canvas);
            // Screens are hidden while the scene is still building. Because Host's load awakens
            // only components that are then active in the hierarchy, the UI components on these
            // screens are awakened only when a screen is first shown.
            foreach (var screen in Screens) screen.SetActive(false);

            // The builder returns before Host awakens any component, so these fields are already
            // set when GameManager's Awake and Start run.
            manager.Board = board;
            manager.BoxFactory = factory;
            manager.TempBoxPrefab = tempBox;
            manager.TempBoard = tempBoard;
            manager.LevelSlider = Node("LevelSlider", canvas).AddComponent<Slider>();
            manager.LevelSliderText = Label("LevelSliderText", canvas);
            manager.GameScoreText = Label("GameScoreText", canvas);
            manager.BestBoxes = new[] { levelBest.GetComponent<GetBestBox>(), gameBest.GetComponent<GetBestBox>() };
            manager.UILevelCompleted = completed;
            manager.UIFailed = failed;
            manager.UIRateScreen = rate;
            manager.UIPauseScreen = pause;
        }
    }
}
