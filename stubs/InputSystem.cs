// Stand-in for Unity's Input System (UnityEngine.InputSystem): PlayerInput sends actions as "Send Messages" does.
namespace UnityEngine.InputSystem
{
    public class InputValue
    {
        readonly object value;
        internal InputValue(object value, bool pressed) { this.value = value; isPressed = pressed; }
        public bool isPressed { get; }
        public T Get<T>() => value is T t ? t : default;
    }

    public class PlayerInput : MonoBehaviour
    {
        public void Press(string action) => Send(action, 1f, true);
        public void Release(string action) => Send(action, 0f, false);
        public void Send(string action, Vector2 v) => Send(action, v, v.x != 0 || v.y != 0);
        public void Send(string action, float f) => Send(action, f, f != 0);

        // Host method: calls On<action>(InputValue) on the object's enabled behaviours.
        public void Send(string action, object value, bool pressed)
        {
            if (!isActiveAndEnabled) return;
            var v = new InputValue(value, pressed);
            foreach (var b in GetComponents<MonoBehaviour>())
                if (b.enabled) Msg.Find(b.GetType(), "On" + action)?.Call(b, v);
        }
    }
}
