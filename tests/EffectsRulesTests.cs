using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// Rules of the screen effects: the overlay's flash, the camera's tilt, pinch zoom and shake, shadows, bloom
// and shader LOD by the quality preset, animated texture sheets, material switches and the level's light animation.
public class EffectsRulesTests
{
	public EffectsRulesTests() { Fresh.Start(); }

	// The menu's camera: under a pivot, 4 units behind it, moved by the device (CameraPivotMove).
	static CameraPivotMove MenuCamera()
	{
		Fresh.Boot();
		return Camera.main.GetComponent<CameraPivotMove>();
	}

	// Two fingers on the screen, this many pixels apart.
	static void Fingers(float apart)
	{
		Input.SetTouches(new Touch { fingerId = 0, position = new Vector2(512 - apart / 2, 384), phase = TouchPhase.Moved },
			new Touch { fingerId = 1, position = new Vector2(512 + apart / 2, 384), phase = TouchPhase.Moved });
	}

	// Plays this long (game time).
	static void Play(float seconds)
	{
		Player.WaitFor(() => false, seconds);
	}

	[Fact]
	public void FlashBlinksTheOverlayToItsColourAndClearsIt()
	{
		Fresh.Boot();
		Fresh.LevelSelect();
		CameraFX fx = MenuManager.instance.cameraFX;
		Renderer overlay = fx.GetComponentInChildren<MeshRenderer>();
		Assert.True(Player.WaitFor(() => !overlay.enabled), "the overlay stayed after the menu's fade in");
		Player.Tap(Player.Button(ButtonType.News)); // notifications on: the news buttons go with a flash
		float peak = 0;
		Assert.True(Player.WaitFor(() => { peak = Mathf.Max(peak, overlay.material.color.a); return !overlay.enabled; }, 2), "the flash stayed");
		Assert.True(peak > 0.9f, "the flash reached alpha " + peak);
		Assert.Equal(Color.clear, overlay.material.color);
		Assert.False(fx.camera.enabled);
	}

	[Fact]
	public void PinchZoomGoesPastTheLimitsThenSpringsBackOnRelease()
	{
		Transform cam = MenuCamera().transform;
		Fingers(200);
		Host.Step();
		Fingers(400); // spread by 1.5 inches (132 dpi): halved, the zoom goes to half its minimum
		Play(1.5f);
		Assert.True(CameraPivotMove.isZooming);
		Assert.Equal(-4 / 0.25f, cam.localPosition.z, 2);
		Input.SetTouches();
		Play(1.5f);
		Assert.False(CameraPivotMove.isZooming);
		Assert.Equal(-4 / 0.5f, cam.localPosition.z, 2);

		Fingers(200);
		Host.Step();
		Fingers(100); // pinched by 100 pixels: the camera comes closer, and stays there within the limits
		Play(1.5f);
		Input.SetTouches();
		Play(1.5f);
		Assert.Equal(-4 / (1 + 100 / 132f), cam.localPosition.z, 2);
	}

	[Fact]
	public void ShakeJoltsTheCameraThenItSettles()
	{
		CameraPivotMove move = MenuCamera();
		Vector3 rest = move.transform.localPosition;
		move.ShakeCamera(); // as the padlock's explosion does
		float jolt = 0;
		Player.WaitFor(() => { jolt = Mathf.Max(jolt, Vector3.Distance(move.transform.localPosition, rest)); return false; }, 1);
		Assert.True(jolt > 1, "the camera moved by " + jolt);
		Play(1.5f);
		Assert.True(Vector3.Distance(move.transform.localPosition, rest) < 0.01f, "the camera stayed at " + move.transform.localPosition);
	}

	[Fact]
	public void ShadowsBloomAndShaderLodFollowTheQualityPreset()
	{
		// High-end device: shadows drawn at 256 every frame and merged into the lightmap, forward rendering, shader LOD 250.
		Fresh.Boot();
		Fresh.EnterLevel();
		ShadowProjector shadows = ShadowProjector.main;
		Assert.Equal(256, shadows.camera.targetTexture.width);
		for (int i = 0; i < 5; i++, Host.Step())
			Assert.True(shadows.camera.enabled && shadows.mergeLightmap.camera.enabled);
		Assert.Equal(RenderingPath.Forward, Camera.main.renderingPath);
		Assert.Equal(250, Shader.globalMaximumLOD);
		Assert.Empty(Object.FindObjectsOfType(typeof(BloomRenderer))); // bloom only set the LOD and went

		// Low-end device: shadows at 128, drawn until merged once, then both cameras stop.
		Fresh.Restart();
		iPhoneSettings.generation = iPhoneGeneration.iPhone4;
		Fresh.Boot();
		Fresh.EnterLevel();
		shadows = ShadowProjector.main;
		Assert.Equal(128, shadows.camera.targetTexture.width);
		for (int i = 0; i < 5; i++, Host.Step())
			Assert.False(shadows.camera.enabled || shadows.mergeLightmap.camera.enabled);
		Assert.Equal(150, Shader.globalMaximumLOD);
		Assert.Empty(Object.FindObjectsOfType(typeof(BloomRenderer)));
	}

	// The 8 frames show in turn through the loop, with none past the last (off the sheet).
	[Fact]
	public void TextureFramesAdvanceAcrossTheSheetInOrder()
	{
		GameObject sprite = new GameObject("FxSprite"); // a 4x2 sheet played once a second; the quad shows one frame
		Mesh quad = new Mesh();
		quad.vertices = new[] { new Vector3(0, 0, 0), new Vector3(1, 0, 0), new Vector3(0, 1, 0), new Vector3(1, 1, 0) };
		quad.uv = new[] { new Vector2(0, 0), new Vector2(0.25f, 0), new Vector2(0, 0.5f), new Vector2(0.25f, 0.5f) };
		sprite.AddComponent<MeshFilter>().mesh = quad;
		sprite.AddComponent<MeshRenderer>();
		TextureAnimator animator = sprite.AddComponent<TextureAnimator>();
		animator.columns = 4;
		animator.rows = 2;
		List<Vector2> shown = new List<Vector2>();
		for (int i = 0; i < 30; i++)
		{
			Host.Step();
			if (shown.Count == 0 || shown[shown.Count - 1] != quad.uv[0])
				shown.Add(quad.uv[0]);
		}
		Vector2[] sheet = Enumerable.Range(0, 8).Select(f => new Vector2(f % 4 * 0.25f, f / 4 * 0.5f)).ToArray();
		Assert.Equal(sheet, shown);
	}

	[Fact]
	public void SwitchChangesItsMaterialAfterTheDelayWithItsFx()
	{
		Fresh.Boot();
		Fresh.EnterLevel();
		Material off = new Material(Shader.Find("Diffuse")) { name = "Off" }, on = new Material(Shader.Find("Diffuse")) { name = "On" };
		GameObject prefab = Host.Prefab("Switch");
		prefab.AddComponent<MeshRenderer>();
		SwitchMaterial switcher = prefab.AddComponent<SwitchMaterial>();
		switcher.materialOn = on;
		switcher.materialOff = off;
		switcher.fx = Host.Prefab("FxSwitch");
		GameObject lamp = (GameObject)Object.Instantiate(prefab, new Vector3(1, 0, 5), Quaternion.identity); // as the level holds it
		Assert.Same(off, lamp.renderer.sharedMaterial);

		lamp.SendMessage("OnActivate"); // the level's trigger, hit
		Host.Step();
		Assert.Same(off, lamp.renderer.sharedMaterial);
		Play(0.1f);
		Assert.Same(on, lamp.renderer.sharedMaterial);
		GameObject fx = GameObject.Find("FxSwitch(Clone)");
		Assert.Equal(LevelSpawner.instance.transform, fx.transform.parent);
		Assert.Equal(lamp.transform.position, fx.transform.position);

		lamp.SendMessage("OnActivate");
		Play(0.2f);
		Assert.Same(off, lamp.renderer.sharedMaterial);
	}

	[Fact]
	public void LevelLightsSwingOnlyWhereThePresetAnimatesThem()
	{
		// Level 2 has the sine light setup: the lights swing by 0.3 around their own intensity, once every 2 s.
		PlayerPrefsWrapper.SetIntSecure("unlockedLevel1", 2);
		Fresh.Boot();
		Fresh.EnterLevel(ButtonType.Level, 2);
		Light light = LightManager.instance.GetComponentInChildren<Light>();
		List<float> seen = new List<float>();
		Player.WaitFor(() => { seen.Add(light.intensity); return false; }, 2.2f);
		Assert.InRange(seen.Min(), 0.699f, 0.71f);
		Assert.InRange(seen.Max(), 1.29f, 1.301f);

		// A low-end device keeps them still.
		Fresh.Restart();
		iPhoneSettings.generation = iPhoneGeneration.iPhone4;
		Fresh.Boot();
		Fresh.EnterLevel(ButtonType.Level, 2);
		light = LightManager.instance.GetComponentInChildren<Light>();
		seen.Clear();
		Player.WaitFor(() => { seen.Add(light.intensity); return false; }, 2.2f);
		Assert.All(seen, i => Assert.Equal(1f, i));
	}
}
