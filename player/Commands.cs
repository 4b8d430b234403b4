// The typed commands: wait S, tap NAME, drag FROM TO, type NAME [TEXT], key NAME [S], click X Y, touch X Y, stick NAME DX DY [S],
// network on|off, screen, where NAME, quit.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Commands
{
	/// <summary>
	/// Runs one command line; false once the player should stop.
	/// </summary>
	public static bool Run (string line, TextWriter output)
	{
		var parts = line.Trim ().Split (new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
		if (parts.Length == 0) {
			return true;
		}
		switch (parts [0]) {
		case "quit":
			return false;
		case "wait":
			Host.Run (parts.Length > 1 ? float.Parse (parts [1], CultureInfo.InvariantCulture) : Host.FrameTime);
			break;
		case "tap":
			Report (parts.Length > 1 && Tap (string.Join (" ", parts.Skip (1))), line, output);
			break;
		case "drag":
			Report (parts.Length > 2 && Drag (parts [1], parts [2]), line, output);
			break;
		case "type":
			Report (parts.Length > 1 && Type (parts [1], parts.Length > 2 ? parts [2] : ""), line, output);
			break;
		case "key":
			Key (parts.Length > 1 ? parts [1] : "", parts.Length > 2 ? float.Parse (parts [2], CultureInfo.InvariantCulture) : 0);
			break;
		case "click":
		case "touch":
			var point = Numbers (line);
			if (point.Length < 2) {
				Report (false, line, output);
			} else if (parts [0] == "click") {
				Click (point [0], point [1]);
			} else {
				Touch (point [0], point [1]);
			}
			break;
		case "stick":
			var pull = Numbers (line);
			Report (pull.Length > 1 && Stick (parts [1], pull [0], pull [1], pull.Length > 2 ? pull [2] : 0), line, output);
			break;
		case "where":
			output.WriteLine (Where (string.Join (" ", parts.Skip (1))));
			break;
		case "network":
			Network (parts.Length > 1 && parts [1] == "on");
			break;
		case "screen":
			output.Write (Screen ());
			break;
		default:
			output.WriteLine ("unknown command: " + parts [0]);
			break;
		}
		return !Host.QuitRequested;
	}

	static void Report (bool done, string line, TextWriter output)
	{
		if (!done) {
			output.WriteLine ("nothing to " + line);
		}
	}

	/// <summary>
	/// A tap as NGUI sends it: the hovered object gets OnPress(true), OnPress(false) and OnClick.
	/// </summary>
	public static bool Tap (string name)
	{
		var go = Find (name);
		if (go == null) {
			return false;
		}
		var button = go.GetComponent<UIButton> ();
		if (button != null && !button.isEnabled) {
			return false;
		}
		UICamera.hoveredObject = go;
		UICamera.lastWorldPosition = go.transform.position;
		go.SendMessage ("OnPress", true);
		go.SendMessage ("OnPress", false);
		go.SendMessage ("OnClick");
		Host.Frame ();
		return true;
	}

	/// <summary>
	/// A drag as the touch and NGUI send it: a press on FROM, a frame of movement over TO, the release over TO (TO
	/// is dragged out of, then FROM's drag ends).
	/// </summary>
	public static bool Drag (string from, string to)
	{
		GameObject source = Find (from), target = Find (to);
		if (source == null || target == null) {
			return false;
		}
		Point (source, TouchPhase.Began);
		source.SendMessage ("OnPress", true);
		source.SendMessage ("OnDragStart");
		Host.Frame ();
		Point (target, TouchPhase.Moved);
		source.SendMessage ("OnDrag", Vector2.zero);
		target.SendMessage ("OnDragOver", source);
		Host.Frame ();
		Point (target, TouchPhase.Ended);
		target.SendMessage ("OnDragOut", source);
		source.SendMessage ("OnDragEnd");
		target.SendMessage ("OnDrop", source);
		source.SendMessage ("OnPress", false);
		Host.Frame ();
		return true;
	}

	static void Point (GameObject go, TouchPhase phase)
	{
		UICamera.hoveredObject = go;
		UICamera.lastHit = Host.HitOn (go);
		UICamera.lastWorldPosition = go.transform.position;
		Host.Touch (phase, go.transform.position);
	}

	/// <summary>
	/// A key pressed on the next frame (escape, w, a...) and held for `seconds` of game time.
	/// </summary>
	public static void Key (string name, float seconds)
	{
		Host.Press (name.ToLowerInvariant ());
		Host.Run (Math.Max (seconds, Host.FrameTime));
		Host.Release (name.ToLowerInvariant ());
	}

	// The numbers among a command's words.
	static float[] Numbers (string line)
	{
		return line.Split (' ').Skip (1).Where (w => float.TryParse (w, NumberStyles.Float, CultureInfo.InvariantCulture, out _))
			.Select (w => float.Parse (w, CultureInfo.InvariantCulture)).ToArray ();
	}

	/// <summary>
	/// A mouse click at a screen point (pixels, from the bottom left).
	/// </summary>
	public static void Click (float x, float y)
	{
		Host.Pointer (new Vector3 (x, y));
		Host.Press ("mouse 0");
		Host.Frame ();
		Host.Release ("mouse 0");
	}

	/// <summary>
	/// A tap of one finger at a screen point: it touches on one frame and lifts on the next.
	/// </summary>
	public static void Touch (float x, float y)
	{
		Host.Touch (TouchPhase.Began, new Vector2 (x, y));
		Host.Frame ();
		Host.Touch (TouchPhase.Ended, new Vector2 (x, y));
		Host.Frame ();
	}

	/// <summary>
	/// A finger on the named on-screen stick: pressed at its centre, dragged DX, DY pixels, held there for `seconds` of
	/// game time and lifted, as the event system sends it to the object's pointer handlers.
	/// </summary>
	public static bool Stick (string name, float dx, float dy, float seconds)
	{
		var rect = Find (name)?.transform as RectTransform;
		if (rect == null) {
			return false;
		}
		var centre = rect.TransformPoint (new Vector3 ((0.5f - rect.pivot.x) * rect.sizeDelta.x, (0.5f - rect.pivot.y) * rect.sizeDelta.y));
		var pointer = new UnityEngine.EventSystems.PointerEventData { position = centre };
		Array.ForEach (rect.GetComponents<UnityEngine.EventSystems.IPointerDownHandler> (), h => h.OnPointerDown (pointer));
		pointer.position = centre + new Vector3 (dx, dy);
		Array.ForEach (rect.GetComponents<UnityEngine.EventSystems.IDragHandler> (), h => h.OnDrag (pointer));
		Host.Run (Math.Max (seconds, Host.FrameTime));
		Array.ForEach (rect.GetComponents<UnityEngine.EventSystems.IPointerUpHandler> (), h => h.OnPointerUp (pointer));
		Host.Frame ();
		return true;
	}

	/// <summary>
	/// Where the named object stands in the world and the way it faces (degrees from +z towards +x).
	/// </summary>
	public static string Where (string name)
	{
		var go = Find (name);
		if (go == null) {
			return "nothing named " + name;
		}
		var p = go.transform.position;
		return string.Format (CultureInfo.InvariantCulture, "{0} at ({1:F2}, {2:F2}, {3:F2}) facing {4:F0}", name, p.x, p.y, p.z, go.transform.rotation.eulerAngles.y);
	}

	/// <summary>
	/// The device's network: off takes the backend and Photon offline and the device unreachable, on brings them back.
	/// </summary>
	public static void Network (bool on)
	{
		Host.Reachable (on);
		GameSparks.Core.LocalBackend.Online = on;
		PhotonNetwork.Online = on;
		Host.Frame ();
	}

	/// <summary>
	/// Sets the named input's value and submits it.
	/// </summary>
	public static bool Type (string name, string text)
	{
		var input = Find (name)?.GetComponent<UIInput> ();
		if (input == null) {
			return false;
		}
		input.value = text;
		input.Submit ();
		Host.Frame ();
		return true;
	}

	/// <summary>
	/// The active scene's name, the text of every visible label, the bars that are not full, the buttons that can be
	/// tapped and the things that can be dragged.
	/// </summary>
	public static string Screen ()
	{
		var text = new System.Text.StringBuilder ();
		text.AppendLine ("scene " + SceneManager.GetActiveScene ().name);
		var objects = Visible ().ToList ();
		foreach (var label in objects.SelectMany (go => go.GetComponents<UILabel> ())) {
			if (label.enabled && label.alpha > 0 && !string.IsNullOrEmpty (label.text)) {
				text.AppendLine ("label " + label.name + ": " + label.text);
			}
		}
		// The texts and the bars that are not full of uGUI canvases (battle texts, life and attack bars), unless faded out.
		var graphics = objects.Where (go => go.GetComponent<CanvasRenderer> ()?.GetAlpha () != 0).ToList ();
		foreach (var label in graphics.SelectMany (go => go.GetComponents<UnityEngine.UI.Text> ()).Where (t => t.text != "")) {
			text.AppendLine ("label " + label.name + ": " + label.text);
		}
		foreach (var bar in graphics.SelectMany (go => go.GetComponents<UnityEngine.UI.Image> ()).Where (i => i.fillAmount < 1)) {
			text.AppendLine ("bar " + Tail (bar.gameObject, 4) + ": " + bar.fillAmount.ToString ("0.00", CultureInfo.InvariantCulture));
		}
		foreach (var bar in objects.SelectMany (go => go.GetComponents<UIBasicSprite> ()).Where (s => s.enabled && s.alpha > 0 && s.fillAmount < 1)) {
			text.AppendLine ("bar " + Tail (bar.gameObject, 4) + ": " + bar.fillAmount.ToString ("0.00", CultureInfo.InvariantCulture));
		}
		var buttons = objects.SelectMany (go => go.GetComponents<UIButton> ()).Where (b => b.enabled && b.isEnabled);
		text.AppendLine ("buttons: " + string.Join (", ", buttons.Select (b => b.name)));
		var draggable = objects.SelectMany (go => go.GetComponents<UIDragDropItem> ()).Where (d => d.enabled).ToList ();
		if (draggable.Count > 0) {
			text.AppendLine ("draggable: " + string.Join (", ", draggable.Select (d => Tail (d.gameObject, 2))));
		}
		return text.ToString ();
	}

	/// <summary>
	/// An object by name or by path (names joined with '/', matched at the path's end); the active
	/// scene's objects come first. `NAME#N` is the N-th of those (from 1), in the screen's order.
	/// </summary>
	public static GameObject Find (string name)
	{
		int hash = name.LastIndexOf ('#'), n = 1;
		if (hash > 0 && int.TryParse (name.Substring (hash + 1), out n)) {
			name = name.Substring (0, hash);
		}
		return Visible ().Where (go => Path (go) == name || Path (go).EndsWith ("/" + name)).Skip (n - 1).FirstOrDefault ();
	}

	static IEnumerable<GameObject> Visible ()
	{
		var scene = SceneManager.GetActiveScene ().GetRootGameObjects ();
		return scene.Concat (Host.Roots.Except (scene)).SelectMany (Tree).Where (go => go.activeInHierarchy);
	}

	static IEnumerable<GameObject> Tree (GameObject go)
	{
		yield return go;
		foreach (Transform child in go.transform) {
			foreach (var below in Tree (child.gameObject)) {
				yield return below;
			}
		}
	}

	// The end of an object's path: its name under its parents' names.
	static string Tail (GameObject go, int names)
	{
		return string.Join ("/", Path (go).Split ('/').TakeLast (names));
	}

	static string Path (GameObject go)
	{
		var parent = go.transform.parent;
		return parent == null ? go.name : Path (parent.gameObject) + "/" + go.name;
	}
}
