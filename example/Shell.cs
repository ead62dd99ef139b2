/*
 * Plays the game from text commands as a player would. Launch registers the scenes, loads Start
 * and runs frames until the remote settings report loaded or a wall-clock deadline passes. Execute
 * sends each command to one of three places: a button press looked up in Scenes.Buttons, a drag of
 * the pending box through Host.Drag, or a plain wait. After any command other than wait, it runs
 * one more second of frames (60 at 1/60 s). Screen tells the Start and Game scenes apart by
 * whether GameManager.Instance exists, and it reads the board, labels and the static buttons that
 * Scenes wired.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Hellmade.Sound;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// The player's side: one command a line, routed to what the scenes' buttons and touches reach,
    /// then about a second of frames, then the screen.
    /// </summary>
    public static class Shell
    {
        /// <summary>
        /// A listed name with no entry in Scenes.Buttons for the current scene just gets "not
        /// available now"; drop and wait are handled separately.
        /// </summary>
        static readonly string[] ButtonCommands = { "play", "rate", "highscore", "login", "leaderboard", "logout", "sound", "bomb", "newbox", "pause", "next", "resume", "restart", "home" };

        public const string Help = "commands: play rate highscore login leaderboard logout | drop ROW COL, bomb, newbox, pause, sound | next resume restart home | wait SECONDS | quit";

        /// <summary>Loads the Start scene and runs frames until the settings are in (a few seconds at most).</summary>
        public static void Launch()
        {
            Scenes.Register();
            UnityEngine.SceneManagement.SceneManager.LoadScene("Start");
            // The 12-second limit is measured on the wall clock, not in game time, so how many
            // frames run before it depends on how fast the machine is.
            var until = DateTime.UtcNow.AddSeconds(12);
            do
            {
                Host.Frame();
                System.Threading.Thread.Sleep(5);
            } while (!(RemoteLoadManager.Instance && RemoteLoadManager.Instance.isLoaded) && DateTime.UtcNow < until);
            Host.Run(1);
        }

        /// <summary>Runs one command; returns what it has to say when it can't be done, else null.</summary>
        public static string Execute(string line)
        {
            // Only spaces separate words; empty entries are dropped, so repeated spaces are
            // harmless.
            var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) return null;
            string answer;
            if (words[0] == "wait")
            {
                // With the invariant culture, "wait 0.5" means half a second in any locale.
                // Host.Run rounds the seconds to whole frames, so 0.5 gives 30 frames and anything
                // under about 0.0083 gives none.
                if (words.Length != 2 || !float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var seconds) || seconds < 0)
                    return "wait needs a number of seconds, e.g. wait 30";
                Host.Run(seconds);
                return null;
            }
            if (words[0] == "drop") answer = Drop(words);
            else if (ButtonCommands.Contains(words[0]))
            {
                // The first active screen in build order, or null when none is open. A base-layer
                // button has a null Screen, so it matches only in that case.
                var open = Scenes.Screens.FirstOrDefault(s => s.activeInHierarchy);
                // An object without a Button component counts as pressable, while a Button with
                // interactable off does not.
                var press = Scenes.Buttons.GetValueOrDefault(words[0])?.FirstOrDefault(p => p.Button.activeInHierarchy && p.Screen == open
                    && (p.Button.GetComponent<Button>() is not Button b || b.interactable));
                // The action is invoked directly; there is no engine click event.
                press?.Click();
                answer = press == null ? $"{words[0]}: not available now" : null;
            }
            else answer = $"unknown command: {words[0]} ({Help})";
            // The second of frames runs even when the command failed, so timers keep moving.
            Host.Run(1);
            return answer;
        }

        /// <summary>Drags the pending box over a cell, with the box's raise above the finger taken off.</summary>
        static string Drop(string[] words)
        {
            if (words.Length != 3 || !int.TryParse(words[1], out var row) || !int.TryParse(words[2], out var column))
                return "drop needs a row and a column, e.g. drop 0 1";
            var manager = GameManager.Instance;
            var pending = manager ? manager.BoxFactory.GetComponentInChildren<Box>() : null;
            if (!pending) return "drop: there is no box to drag";
            Vector2 from = pending.transform.position;
            // Rows go downward, so y decreases. For row 2, column 1 the target lies 100 to the
            // right of and 200 below the board's position.
            Vector2 cell = manager.Board.transform.position + new Vector3(column * Scenes.Cell, -row * Scenes.Cell);
            // The drag ends this far below the cell, taking off the height by which the box is
            // raised above the pointer.
            var raise = new Vector2(0, pending.GetComponent<Image>().preferredHeight);
            // Host.Drag returns false when nothing under the box's position takes a drag.
            return Host.Drag(from, cell - raise) ? null : "drop: the box can't be dragged now";
        }

        /// <summary>The sprite name on an object's Image, "." when there is none.</summary>
        public static string Picture(Component c) => c && c.GetComponent<Image>()?.sprite is Sprite s ? s.name : ".";

        public static string Screen()
        {
            var text = new StringBuilder();
            var manager = GameManager.Instance;
            if (!manager)
            {
                text.AppendLine("== Start ==");
                // Lists every registered command name, whether or not it can be pressed at the
                // moment.
                text.AppendLine("buttons: " + string.Join(" ", Scenes.Buttons.Keys));
            }
            else
            {
                text.AppendLine($"== Game ==  level {manager.TargetLevel?.L} (target {manager.TargetLevel?.S})  score {manager.GameScoreText.text}  progress {manager.LevelSliderText.text}");
                // Cells are the board's direct children in order. With 4 columns, row 1, column 2
                // is index 1 × 4 + 2 = 6, so the board needs at least RowCount × ColumnCount
                // children.
                var cells = manager.Board.transform.Cast<Transform>().ToList();
                for (var row = 0; row < manager.Board.RowCount; row++)
                    text.AppendLine("  " + string.Concat(Enumerable.Range(0, manager.Board.ColumnCount)
                        .Select(column => Picture(cells[row * manager.Board.ColumnCount + column].GetComponentInChildren<Box>()).PadRight(6))));
                text.AppendLine($"pending: {Picture(manager.BoxFactory.GetComponentInChildren<Box>())}");
                text.AppendLine($"best box: level {Picture(manager.BestBoxes[0])}, game {Picture(manager.BestBoxes[1])}");
                text.AppendLine($"bomb: {State(Scenes.BombButton)}  newbox: {State(Scenes.NewBoxButton)}");
                // Each open screen is listed with its labels as lower-cased name and text pairs,
                // for example "score 120".
                foreach (var screen in Scenes.Screens.Where(s => s.activeInHierarchy))
                    text.AppendLine($"screen: {screen.name} " + string.Join(" ", screen.transform.GetComponentsInChildren<Text>().Select(t => $"{t.name.ToLowerInvariant()} {t.text}")));
            }
            // Sound counts as on whenever the global volume is above zero; SoundButton exists in
            // both scenes.
            text.Append($"sound: {(EazySoundManager.GlobalVolume > 0 ? "on" : "off")} ({Picture(Scenes.SoundButton.transform)})");
            return text.ToString();
        }

        static string State(GameObject button) => button.GetComponent<Button>().interactable ? "ready" : "off";
    }
}
