using System;
using System.Linq;
using UnityEngine;

// What the player and the physics engine do to the game: a finger on the screen (driving the mouse too, as Unity does
// on a phone), contacts between bodies, a knocked body falling off, and waiting for the game to answer.
public static class Player
{
	// Plays frames until done() holds; false if maxSeconds of play passed first.
	public static bool WaitFor(Func<bool> done, float maxSeconds = 10)
	{
		for (float end = Time.realtimeSinceStartup + maxSeconds; !done(); Host.Step())
			if (Time.realtimeSinceStartup > end)
				return false;
		return true;
	}

	// The button with this type (and intValue, if given), on the menu shown if it has one, else anywhere on screen.
	public static MenuButton Button(ButtonType type, int value = 0)
	{
		foreach (MenuButton b in MenuManager.instance.currentMenu.GetComponentsInChildren<MenuButton>()
			.Concat(UnityEngine.Object.FindObjectsOfType(typeof(MenuButton)).Cast<MenuButton>()))
			if (b.buttonType == type && (value == 0 || b.intValue == value))
				return b;
		throw new InvalidOperationException("no " + type + " button on the " + MenuManager.instance.currentMenu.menuType + " menu");
	}

	// A tap on a menu button where the menu's camera shows it.
	public static void Tap(MenuButton button)
	{
		Camera cam = MenuManager.isGame ? MenuManager.instance.guiCamera.camera : Camera.main;
		Swipe(button.gameObject, cam, Vector2.zero, 0);
	}

	// Touch the object where the camera shows it, move the finger by delta (pixels) over the given frames, lift it; an object
	// off the screen can't be touched.
	public static void Swipe(GameObject target, Camera cam, Vector2 delta, int frames)
	{
		Vector2 start = ScreenPoint(cam, target.transform.position);
		if (start.x < 0 || start.y < 0 || start.x > Screen.width || start.y > Screen.height)
			throw new InvalidOperationException(target.name + " is off the screen");
		Finger(start, TouchPhase.Began, Vector2.zero);
		for (int i = 1; i <= frames; i++)
			Finger(start + delta * i / frames, TouchPhase.Moved, delta / frames);
		Finger(start + delta, TouchPhase.Ended, Vector2.zero);
		Input.SetTouches();
		Host.Step();
	}

	// Where the camera shows a world point, in pixels (Camera.WorldToScreenPoint; the stand-in only goes the other way).
	public static Vector2 ScreenPoint(Camera cam, Vector3 world)
	{
		Vector3 p = Quaternion.Inverse(cam.transform.rotation) * (world - cam.transform.position);
		float h = cam.orthographic ? cam.orthographicSize : p.z * (float)Math.Tan(cam.fieldOfView * 0.5f * Mathf.Deg2Rad);
		return new Vector2((p.x / (h * cam.aspect) + 1) * 0.5f * Screen.width, (p.y / h + 1) * 0.5f * Screen.height);
	}

	static void Finger(Vector2 pos, TouchPhase phase, Vector2 delta)
	{
		Input.SetTouches(new Touch { position = pos, deltaPosition = delta, phase = phase, tapCount = 1 });
		Input.SetMouse(pos, phase != TouchPhase.Ended);
		Host.Step();
	}

	// Two bodies touch: each is told of the other, as the physics engine reports a contact.
	public static void Contact(GameObject a, GameObject b)
	{
		Vector3 point = b.transform.position;
		a.SendMessage("OnCollisionEnter", Collision(b, a, point), SendMessageOptions.DontRequireReceiver);
		b.SendMessage("OnCollisionEnter", Collision(a, b, point), SendMessageOptions.DontRequireReceiver);
	}

	static Collision Collision(GameObject other, GameObject self, Vector3 point)
	{
		Vector3 v = (other.rigidbody ? other.rigidbody.velocity : Vector3.zero) - (self.rigidbody ? self.rigidbody.velocity : Vector3.zero);
		return new Collision { gameObject = other, collider = other.collider, rigidbody = other.rigidbody, transform = other.transform,
			relativeVelocity = v, contacts = new[] { new ContactPoint { point = point, normal = (self.transform.position - point).normalized,
			otherCollider = other.collider } } };
	}

	// A body leaves a trigger volume (e.g. a thrown ball leaving the shoot area).
	public static void Leave(Component area, GameObject body)
	{
		area.SendMessage("OnTriggerExit", body.collider, SendMessageOptions.DontRequireReceiver);
	}

	// A knocked body falls off the platform to below the level's floor.
	public static void Fall(GameObject body)
	{
		Vector3 p = body.transform.position;
		body.transform.position = new Vector3(p.x, GameStatusSingleplayer.instance.floorHeight - 1, p.z);
	}
}
