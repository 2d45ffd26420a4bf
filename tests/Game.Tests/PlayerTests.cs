/*
 * Checks the command player itself: the first scene, the tree and error answers, and a keypad
 * built in code from the project's teacher-search components. The keypad scene is registered by
 * name and started through the harness. Its private fields are set by reflection, and a small
 * starter component calls Init in Start, after the fields are in place. Clicks then go through the
 * player's command parser, like any game command.
 */
using System.Linq;
using System.Reflection;
using _UkraineMath.Scripts.TeacherSearch.Model;
using _UkraineMath.Scripts.TeacherSearch.View.EnterSymbols;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    public class PlayerTests
    {
        [Fact]
        public void StartsOnTheFirstSceneAndAnswersCommands()
        {
            var game = new GameHarness().Start();
            // The harness starts on its default first scene, which prints as ChooseContext.
            Assert.Equal("scene: ChooseContext", game.Do("scene").Trim());
            Assert.Contains("SceneContext", game.Tree());
            // A path that matches nothing yields an error line instead of an exception.
            Assert.StartsWith("error: no active object", game.Do("click Nowhere").Trim());
            // Execute returns false for quit.
            Assert.False(game.Player.Execute("quit"));
        }

        // The teacher-search keypad from the project's own components: five taps fill the five slots,
        // each slot's checkmark tween runs on virtual time, and the code is raised once, then the keys and slots lock.
        [Fact]
        public void DrivesTheProjectsKeypadThroughClicks()
        {
            string entered = null;
            // The factory runs when the scene starts and builds the keypad under a root named
            // Keypad.
            SceneManager.RegisterScene("KeypadTest", () =>
            {
                var panel = new GameObject("Keypad").AddComponent<SymbolsPanelView>();
                var inputs = Enumerable.Range(0, 3).Select(i => Child<InputSymbol>(panel, "Key" + i)).ToArray();
                var outputs = Enumerable.Range(0, 5).Select(i => Child<OutputSymbol>(panel, "Slot" + i)).ToArray();
                // The keys hold the characters 1, 2 and 3 in order, with blank sprites, so Key0
                // enters 1, Key1 enters 2 and Key2 enters 3.
                var pairs = "123".Select(c => new SymbolKeyValuePair { Key = c, Value = new Sprite() }).ToArray();
                Set(panel, "_inputs", inputs);
                Set(panel, "_outputs", outputs);
                Set(panel, "_keyValuePairs", pairs);
                // Init runs in the starter's Start, which comes after the fields above are set.
                panel.gameObject.AddComponent<KeypadStarter>().Panel = panel;
                panel.CodeEntered += code => entered = code;
            });
            var game = new GameHarness().Start("KeypadTest");

            // Each of the five taps must be accepted, as the filled slots stay within the panel's
            // five outputs.
            foreach (var key in new[] { "Key0", "Key2", "Key1", "Key1", "Key0" })
                Assert.StartsWith("clicked", game.Do($"click Keypad/{key}/_button").Trim());

            // Keys 0, 2, 1, 1, 0 map to 1, 3, 2, 2, 1, so the code raised is 13221.
            Assert.Equal("13221", entered);
            // Once the code is entered the keys are disabled, and the tree marks them so.
            Assert.Contains("Keypad/Key0/_button  [button disabled]", game.Tree());
            Assert.StartsWith("not interactable", game.Do("click Keypad/Key0/_button").Trim());
            // Slots lock as well, not just the keys.
            Assert.StartsWith("not interactable", game.Do("click Keypad/Slot3/_button").Trim());
        }

        private class KeypadStarter : MonoBehaviour
        {
            public SymbolsPanelView Panel { get; set; }
            private void Start() => Panel.Init();
        }

        /// <summary>
        /// Adds a child with one component under the parent's transform.
        /// </summary>
        private static T Child<T>(Component parent, string name) where T : Component
        {
            var go = new GameObject(name);
            // False keeps the child's local position instead of keeping its world position.
            go.transform.SetParent(parent.transform, false);
            return go.AddComponent<T>();
        }

        /// <summary>
        /// Writes a private instance field by name; a wrong name makes GetField return null and the
        /// call throws.
        /// </summary>
        private static void Set(object target, string field, object value) =>
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
    }
}
