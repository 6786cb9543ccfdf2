// Stand-in for the Unity player loop (the host-facing `Loop`, not Unity API) and for Time, Input, KeyCode,
// Cursor, Screen, Application, Debug and Gizmos.
using System;
using System.Collections;
using System.Collections.Generic;
namespace UnityEngine;

/// <summary>The host's entry: frames of 0.02 s. A frame: time, Start, physics (bodies, then triggers), Update,
/// Invokes and coroutines, LateUpdate, end-of-frame destroys, ParentConstraints, input "down/up" reset.</summary>
public static class Loop
{
	public const float Step = 0.02f;
	const double Eps = 1e-6;
	internal static double now;
	internal static int frame;
	internal static bool dirty;
	internal static readonly List<GameObject> objects = new();
	internal static readonly List<MonoBehaviour> behaviours = new(), starts = new();
	internal static readonly List<Coroutine> coroutines = new();
	internal static readonly List<Inv> invokes = new();
	internal static readonly List<(Object o, double t)> destroys = new();
	internal sealed class Inv { internal MonoBehaviour owner; internal string name; internal Msg m; internal double due; internal float rate; internal bool dead; }
	/// <summary>Exceptions from game callbacks: logged and swallowed, as Unity does, and kept here.</summary>
	public static readonly List<Exception> exceptions = new();
	/// <summary>Raised at the end of Reset() (and kept), for other stand-ins' static state.</summary>
	public static event Action onReset;
	static MonoBehaviour[] buf = new MonoBehaviour[64];

	public static void Run(float seconds) { for (int i = (int)Math.Round(seconds / Step); i > 0; i--) Frame(); }
	public static void Frame()
	{
		frame++; now += Time.deltaTime;
		while (starts.Count > 0)
		{
			var l = starts.ToArray(); starts.Clear();
			foreach (var mb in l) if (mb.m_live && !mb.m_started) { mb.m_started = true; mb.m_life.Start?.Call(mb); }
		}
		Physics.Simulate();
		Each(false);
		foreach (var i in invokes.ToArray())
		{
			if (i.dead |= i.owner.m_dying || !i.owner.m_go.activeInHierarchy) continue;
			if (now + Eps < i.due) continue;
			if (i.rate < 0) i.dead = true; else i.due += Math.Max(i.rate, Step / 2);
			i.m.Call(i.owner);
		}
		invokes.RemoveAll(i => i.dead);
		foreach (var c in coroutines.ToArray())
		{
			if (c.dead |= c.owner.m_dying || !c.owner.m_go.activeInHierarchy) continue;
			if (c.wait != null && !c.wait.dead) continue;
			c.wait = null;
			if (frame >= c.frame && now + Eps >= c.until) Resume(c);
		}
		coroutines.RemoveAll(c => c.dead);
		Each(true);
		var due = destroys.FindAll(d => d.t <= now + Eps);
		destroys.RemoveAll(d => d.t <= now + Eps);
		foreach (var d in due) Object.DestroyNow(d.o);
		Animations.ParentConstraint.Apply(); // after the destroys, as Unity's constraints run after its delayed destroys
		if (dirty)
		{
			dirty = false;
			objects.RemoveAll(o => o.m_destroyed); behaviours.RemoveAll(b => b.m_destroyed); Physics.colliders.RemoveAll(c => c.m_destroyed);
			Physics.bodies.RemoveAll(c => c.m_destroyed); Camera.all.RemoveAll(c => c.m_destroyed); Animations.ParentConstraint.all.RemoveAll(c => c.m_destroyed);
		}
		Input.down.Clear(); Input.up.Clear();
	}
	static void Each(bool late)
	{
		int n = behaviours.Count; if (buf.Length < n) buf = new MonoBehaviour[n * 2];
		behaviours.CopyTo(buf);
		for (int i = 0; i < n; i++)
		{
			var mb = buf[i]; var a = late ? mb.m_late : mb.m_update;
			if (a != null && mb.m_live && mb.m_started) try { a(); } catch (Exception e) { Report(e); }
		}
	}
	internal static void Report(Exception e) { if (exceptions.Count < 1000) exceptions.Add(e); Debug.LogException(e); }
	// Runs a coroutine to its next yield: null and other values wait a frame, WaitForSeconds its time, a
	// Coroutine its end; a yielded IEnumerator runs nested.
	internal static void Resume(Coroutine c)
	{
		while (!c.dead)
		{
			var e = c.stack.Peek(); bool more;
			try { more = e.MoveNext(); } catch (Exception x) { Report(x); c.dead = true; return; }
			if (!more) { c.stack.Pop(); c.dead |= c.stack.Count == 0; continue; }
			c.frame = frame + 1; c.until = 0;
			if (e.Current is IEnumerator inner) { c.stack.Push(inner); continue; }
			if (e.Current is WaitForSeconds w) c.until = now + w.seconds;
			c.wait = e.Current as Coroutine;
			return;
		}
	}
	/// <summary>Sends OnApplicationFocus to the live behaviours.</summary>
	public static void Focus(bool focus)
	{
		foreach (var mb in behaviours.ToArray()) if (mb.m_live) Msg.Find(mb.GetType(), "OnApplicationFocus")?.Call(mb, focus);
	}
	/// <summary>Destroys every object and clears the engine's static state, for a fresh world.</summary>
	public static void Reset()
	{
		foreach (var g in objects.ToArray()) if (g.m_tr.m_parent == null) Object.DestroyNow(g);
		objects.Clear(); behaviours.Clear(); starts.Clear(); coroutines.Clear(); invokes.Clear(); destroys.Clear(); exceptions.Clear();
		Array.Clear(buf); now = frame = 0; dirty = false; Time.timeScale = 1;
		Input.held.Clear(); Input.down.Clear(); Input.up.Clear(); Input.mouse = default; Cursor.lockState = 0;
		Physics.colliders.Clear(); Physics.bodies.Clear(); Physics.pairs.Clear(); Physics.gravity = new(0, -9.81f, 0);
		Camera.all.Clear(); Animations.ParentConstraint.all.Clear(); SceneManagement.SceneManager.Clear();
		onReset?.Invoke();
	}
}

public static class Time
{
	public static float time => (float)Loop.now;
	public static float deltaTime => Loop.Step * timeScale;
	public static float fixedDeltaTime => Loop.Step;
	public static float timeScale = 1;
}

// Unity's values.
public enum KeyCode
{
	None, Backspace = 8, Tab, Return = 13, Escape = 27, Space = 32, Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
	A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z, Delete = 127,
	UpArrow = 273, DownArrow, RightArrow, LeftArrow, F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
	RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt, Mouse0 = 323, Mouse1, Mouse2
}

/// <summary>Unity's Input, fed by the host between frames (SetKey, SetMouseButton, SetMousePosition: not Unity
/// API). "Down"/"Up" hold during the next frame only; with the cursor locked the mouse is at the screen's centre.</summary>
public static class Input
{
	internal static readonly HashSet<KeyCode> held = new(), down = new(), up = new();
	internal static Vector3 mouse;
	public static void SetKey(KeyCode key, bool isDown) { if (isDown ? held.Add(key) : held.Remove(key)) (isDown ? down : up).Add(key); }
	public static void SetMouseButton(int button, bool isDown) => SetKey(KeyCode.Mouse0 + button, isDown);
	public static void SetMousePosition(Vector3 position) => mouse = position;
	public static bool GetKey(KeyCode key) => held.Contains(key);
	public static bool GetKeyDown(KeyCode key) => down.Contains(key);
	public static bool GetKeyUp(KeyCode key) => up.Contains(key);
	public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
	public static bool GetMouseButtonUp(int button) => GetKeyUp(KeyCode.Mouse0 + button);
	public static Vector3 mousePosition => Cursor.lockState == CursorLockMode.Locked ? new(Screen.width / 2f, Screen.height / 2f) : mouse;
}

public enum CursorLockMode { None, Locked }
public static class Cursor { public static CursorLockMode lockState; }
public struct Resolution { public int refreshRate; }
public static class Screen
{
	public static int width => 1920;
	public static int height => 1080;
	public static Resolution currentResolution => new() { refreshRate = 60 };
}
public static class Application
{
	public static int targetFrameRate = -1;
}

/// <summary>Writes to the console; warnings and errors are prefixed.</summary>
public static class Debug
{
	public static void Log(object message, Object context = null) => Console.WriteLine(message);
	public static void LogError(object message, Object context = null) => Console.WriteLine("Error: " + message);
	public static void LogException(Exception exception, Object context = null) => Console.WriteLine("Exception: " + exception);
}

/// <summary>Editor drawing: nothing.</summary>
public static class Gizmos
{
	public static void DrawWireSphere(Vector3 center, float radius) { }
}
