/*
 * Builds a code from symbol picks. Each pick fills the next output slot, appends its key character
 * and animates that slot's checkmark. When every slot is filled, all buttons are disabled and
 * CodeEntered fires with the full string; tapping any output slot clears the code and enables
 * input again. Init must run before any other call, because it creates the code buffer.
 */
using System;
using System.Text;
using _UkraineMath.Scripts.TeacherSearch.Model;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using UnityEngine;

namespace _UkraineMath.Scripts.TeacherSearch.View.EnterSymbols
{
    public class SymbolsPanelView : MonoBehaviour
    {
        [SerializeField] private SymbolKeyValuePair[] _keyValuePairs;
        [SerializeField] private InputSymbol[] _inputs;
        [SerializeField] private OutputSymbol[] _outputs;

        private StringBuilder _code;

        public event Action<string> CodeEntered;

        public void Init()
        {
            _code = new StringBuilder(_outputs.Length);
            
            for (var i = 0; i < _inputs.Length; i++)
            {
                // Input i shows pair i, so _keyValuePairs needs at least as many entries as
                // _inputs. Handlers are added without removing earlier ones, so this should run
                // once per panel.
                _inputs[i].SetSymbolKvp(_keyValuePairs[i]);
                _inputs[i].Selected += AppendInput;
            }

            for (var i = 0; i < _outputs.Length; i++)
            {
                _outputs[i].Clicked += Clear;
            }
        }

        public void Clear()
        {
            _code.Clear();
            ClearOutputs();
            SetInputsAndOutputsInteractable(true);
        }

        private void ClearOutputs()
        {
            // Kills any running checkmark sequence, since each one uses this panel as its id,
            // before the checkmarks are hidden.
            DOTween.Kill(this);
            foreach (var outputSymbol in _outputs)
            {
                outputSymbol.HideCheckmark();
                outputSymbol.SetSymbol(null);
            }
        }
        
        private async void AppendInput(SymbolKeyValuePair kvp)
        {
            // Picks beyond the slot count are ignored; with 5 slots, a sixth pick returns here.
            if (_code.Length >= _outputs.Length)
            {
                return;
            }

            _outputs[_code.Length].SetSymbol(kvp.Value);
            _code.Append(kvp.Key);

            var filledIndex = _code.Length - 1;
            await PlayCheckmarksAnimation(filledIndex);
            
            // With 5 slots, the fifth pick gives filledIndex 4 and length 5. The length is checked
            // again after the await: a Clear during the animation empties the code, and then no
            // event fires.
            if (filledIndex == _outputs.Length - 1 && _code.Length == _outputs.Length)
            {
                SetInputsAndOutputsInteractable(false);
                CodeEntered?.Invoke(_code.ToString());
            }
        }

        private void SetInputsAndOutputsInteractable(bool interactable)
        {
            foreach (var inputSymbol in _inputs)
            {
                inputSymbol.Interactable = interactable;
            }

            foreach (var outputSymbol in _outputs)
            {
                outputSymbol.Interactable = interactable;
            }
        }

        private UniTask PlayCheckmarksAnimation(int index)
        {
            var sequence = DOTween.Sequence()
                .SetId(this);

            var showPanelDuration = 0f;
            sequence.Insert(showPanelDuration, _outputs[index].PlayShowCheckmarkAnimation());
            
            return sequence
                .Play()
                .AsyncWaitForCompletion()
                .AsUniTask();
        }
    }
}
