// Stand-in for what the input module does with a real pointer (UnityEngine.EventSystems.StandaloneInputModule):
// the player's click, drag, type and select commands send the same events a tap, drag, typing or a pick
// in a dropdown would, to the object and up its parents as Unity routes them.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public static class PointerClick
    {
        // The screen point over the object (its rectangle's centre).
        public static Vector2 ScreenPointOf(GameObject go)
        {
            var rt = go.transform as RectTransform;
            var canvas = go.GetComponentInParent<Canvas>(true);
            var root = canvas != null ? canvas.rootCanvas : null;
            var cam = root != null && root.renderMode != RenderMode.ScreenSpaceOverlay ? root.worldCamera : null;
            var world = rt != null ? rt.TransformPoint(rt.rect.center) : go.transform.position;
            return RectTransformUtility.WorldToScreenPoint(cam, world);
        }

        private static PointerEventData NewPointer(GameObject over)
        {
            var es = EventSystem.current;
            var data = new PointerEventData(es) { pointerId = 0, button = PointerEventData.InputButton.Left, position = ScreenPointOf(over) };
            data.pointerCurrentRaycast = new RaycastResult { gameObject = over, screenPosition = data.position };
            data.pointerPressRaycast = data.pointerCurrentRaycast;
            return data;
        }

        private static void Enter(GameObject over, PointerEventData data)
        {
            for (var t = over.transform; t != null; t = t.parent)
            {
                ExecuteEvents.Execute(t.gameObject, data, ExecuteEvents.pointerEnterHandler);
                data.hovered.Add(t.gameObject);
            }
            data.pointerEnter = over;
        }

        private static void Exit(PointerEventData data)
        {
            foreach (var go in data.hovered.ToArray())
                if (go != null) ExecuteEvents.Execute(go, data, ExecuteEvents.pointerExitHandler);
            data.hovered.Clear();
            data.pointerEnter = null;
        }

        private static GameObject Press(GameObject over, PointerEventData data)
        {
            data.eligibleForClick = true;
            data.pressPosition = data.position;
            data.clickTime = Time.unscaledTime;
            data.clickCount = 1;
            var es = EventSystem.current;
            var selectable = ExecuteEvents.GetEventHandler<ISelectHandler>(over);
            if (es != null && selectable != es.currentSelectedGameObject) es.SetSelectedGameObject(null, data);
            var pressed = ExecuteEvents.ExecuteHierarchy(over, data, ExecuteEvents.pointerDownHandler);
            if (pressed == null) pressed = ExecuteEvents.GetEventHandler<IPointerClickHandler>(over);
            data.pointerPress = pressed;
            data.rawPointerPress = over;
            data.pointerDrag = ExecuteEvents.GetEventHandler<IDragHandler>(over);
            if (data.pointerDrag != null) ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.initializePotentialDrag);
            return pressed;
        }

        // What a tap on the object does: enter, down, up, click (to the first handler up the parents), exit.
        // Returns whether a click handler took it (a Selectable handler must be interactable).
        public static bool Click(GameObject go)
        {
            if (!InputValidation.Reachable(go)) return false;
            var data = NewPointer(go);
            Enter(go, data);
            var pressed = Press(go, data);
            if (data.pointerPress != null) ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerUpHandler);
            var clickHandler = ExecuteEvents.GetEventHandler<IPointerClickHandler>(go);
            bool handled = false;
            if (clickHandler != null && data.pointerPress == clickHandler && data.eligibleForClick)
            {
                var sel = clickHandler.GetComponent<Selectable>();
                handled = sel == null || !(sel is IPointerClickHandler) || (sel.IsActive() && sel.IsInteractable());
                data.pointerClick = clickHandler;
                ExecuteEvents.Execute(clickHandler, data, ExecuteEvents.pointerClickHandler);
            }
            data.eligibleForClick = false;
            data.pointerPress = null;
            data.rawPointerPress = null;
            Exit(data);
            return handled;
        }

        // A drag by the given screen offset: the press, the pointer moved through Input in steps (one frame
        // each), the release. Returns whether a press handler took it.
        public static bool Drag(GameObject go, Vector2 screenDelta, int steps)
        {
            if (!InputValidation.Reachable(go)) return false;
            var data = NewPointer(go);
            var start = data.position;
            Enter(go, data);
            Input.SimulateMouseButtonDown(0, start);
            Press(go, data);
            EngineLoop.RunFrame();
            steps = Math.Max(1, steps);
            for (int i = 1; i <= steps; i++)
            {
                data.position = start + screenDelta * (i / (float)steps);
                Input.SimulateMousePosition(data.position);
                EngineLoop.RunFrame();
            }
            Input.SimulateMouseButtonUp(0);
            var pressed = data.pointerPress != null;
            if (pressed) ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerUpHandler);
            data.pointerPress = null;
            Exit(data);
            return pressed;
        }

        // Typing into the object's input field (InputField or TMP_InputField): replaces its text, then leaves it
        // with Enter. Returns false when there is no field that takes input.
        public static bool Type(GameObject go, string text, bool submit = true)
        {
            if (go == null) return false;
            var tmp = go.GetComponent<TMPro.TMP_InputField>() ?? go.GetComponentInParent<TMPro.TMP_InputField>();
            if (tmp != null) return tmp.SimulateTyping(text, submit);
            var field = go.GetComponent<InputField>() ?? go.GetComponentInParent<InputField>();
            return field != null && field.SimulateTyping(text, submit);
        }

        // Picking the item at index in the object's dropdown (Dropdown or TMP_Dropdown).
        public static bool Select(GameObject go, int index)
        {
            if (go == null) return false;
            var tmp = go.GetComponent<TMPro.TMP_Dropdown>() ?? go.GetComponentInParent<TMPro.TMP_Dropdown>();
            if (tmp != null) return tmp.SimulateSelect(index);
            var dd = go.GetComponent<Dropdown>() ?? go.GetComponentInParent<Dropdown>();
            return dd != null && dd.SimulateSelect(index);
        }
    }
}
