/*
 * One scene holds props placed apart so they never touch, each checked in turn: a sound effect, a
 * footstep handler, a mesh combiner, a crate that breaks when it lands on tagged ground, and a
 * billboard that tears where a probe passes through it. The first frame covers start-up, the next
 * second the crate's fall and impact, another second the end of its effect, and thirty probe steps
 * the billboard. Each prop's outcome is read from its audio one-shots, active flags and
 * components.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// Sounds and props.
public class PropsTests : GameTest
{
	[Fact]
	public void SoundsPlayCollisionsSwapObjectsBillboardsTearAndMeshesCombine()
	{
		SoundEffect sound = null;
		FootstepSoundHandler steps = null;
		ObjectCollisionEffect crate = null;
		AdBillboard billboard = null;
		GameObject probe = null;
		MeshCombiner combiner = null;
		MeshRenderer[] parts = new MeshRenderer[2];
		Entitle();
		Load("Props", () =>
		{
			main = MenuScene.Camera("Main Camera", "MainCamera", null, new Vector3(0f, 5f, -10f));
			MenuScene.Platform(main.transform);
			sound = MenuScene.Create("Sound", Vector3.zero).AddComponent<SoundEffect>();
			sound.audioSource = sound.gameObject.AddComponent<AudioSource>();
			sound.audioClip = new AudioClip { name = "Growl" };
			steps = MenuScene.Create("Steps", Vector3.zero).AddComponent<FootstepSoundHandler>();
			steps.audioSource = steps.gameObject.AddComponent<AudioSource>();
			// With one footstep clip, any footstep must play it.
			steps.footstepSounds.Add(new AudioClipData { audioClip = new AudioClip { name = "Step" } });

			GameObject ground = MenuScene.Create("Ground", new Vector3(50f, 0f, 0f));
			ground.tag = "Ground";
			ground.AddComponent<BoxCollider>().size = new Vector3(10f, 1f, 10f);
			// The crate starts three units above the Ground-tagged box and lands within the first
			// second; Ground is the tag it reacts to.
			crate = MenuScene.Create("Crate", new Vector3(50f, 3f, 0f)).AddComponent<ObjectCollisionEffect>();
			crate.gameObject.AddComponent<BoxCollider>();
			crate.gameObject.AddComponent<Rigidbody>();
			crate.gameObject.AddComponent<ConstantForce>();
			crate.gameObject.AddComponent<AudioSource>().Play();
			crate.objectTags.Add("Ground");
			crate.collisionEffect = MenuScene.Create("Splinters", new Vector3(0f, -100f, 0f));
			crate.soundEffect.audioClip = new AudioClip { name = "Smash" };
			// On impact the crate's playing sound stops, and the effect copy lasts at most one
			// second.
			crate.stopAudio = true;
			crate.effectMaxLength = 1f;
			// The whole and broken children swap on impact; the broken one's kinematic body is
			// expected removed later.
			crate.objectBeforeCollision = MenuScene.Create("Whole", Vector3.zero, crate.transform);
			crate.objectAfterCollision = MenuScene.Create("Broken", Vector3.zero, crate.transform);
			crate.objectAfterCollision.AddComponent<Rigidbody>().isKinematic = true;

			billboard = MenuScene.Create("Billboard", new Vector3(0f, 5f, 0f)).AddComponent<AdBillboard>();
			billboard.adSurface = billboard.gameObject.AddComponent<BoxCollider>();
			((BoxCollider)billboard.adSurface).size = new Vector3(10f, 4f, 1f);
			billboard.adSurface.isTrigger = true;
			billboard.frontSide = billboard.gameObject.AddComponent<MeshRenderer>();
			billboard.backSide = MenuScene.Create("Back", Vector3.zero, billboard.transform).AddComponent<MeshRenderer>();
			billboard.frontSideMat = new Material();
			billboard.backSideMat = new Material();
			billboard.holeObject = MenuScene.Create("Hole", Vector3.zero).transform;
			billboard.holeRadius = 0.5f;
			billboard.gameObject.AddComponent<AudioSource>();
			probe = MenuScene.Create("Probe", new Vector3(1f, 4f, -3f));
			probe.AddComponent<BoxCollider>().size = new Vector3(0.2f, 0.2f, 0.2f);
			probe.AddComponent<Rigidbody>().isKinematic = true;
			probe.AddComponent<TestObject>();

			// Each rock holds one vertex at local up, at x 0 and 1; combined in world space they
			// become (0, 1, 100) and (1, 1, 100).
			combiner = MenuScene.Create("Rocks", new Vector3(0f, 0f, 100f)).AddComponent<MeshFilter>().gameObject.AddComponent<MeshCombiner>();
			combiner.gameObject.AddComponent<MeshRenderer>();
			combiner.disableAtStart = true;
			for(int i = 0; i < 2; i++)
			{
				GameObject part = MenuScene.Create("Rock" + i, new Vector3(i, 0f, 100f), combiner.transform);
				part.AddComponent<MeshFilter>().sharedMesh = new Mesh { vertices = new[] { Vector3.up } };
				parts[i] = part.AddComponent<MeshRenderer>();
			}
		});
		Engine.Frame();
		sound.PlaySoundEffect();
		steps.Footstep();
		Assert.Equal("Growl", sound.audioSource.oneShots.Single().name);
		Assert.Equal("Step", steps.audioSource.oneShots.Single().name);
		Vector3[] vertices = combiner.GetComponent<MeshFilter>().mesh.vertices;
		Near(new Vector3(0f, 1f, 100f), vertices[0]);
		Near(new Vector3(1f, 1f, 100f), vertices[1]);
		// disableAtStart turns off the part renderers and the combiner object in the first frame.
		Assert.All(parts, r => Assert.False(r.enabled));
		Assert.False(combiner.gameObject.activeSelf);
		// The hole stays hidden until something passes through.
		Assert.False(billboard.holeObject.gameObject.activeSelf);

		Engine.Run(1f);
		AudioSource crateAudio = crate.GetComponent<AudioSource>();
		Assert.False(crateAudio.isPlaying);
		Assert.Equal("Smash", crateAudio.oneShots.Single().name);
		// Impact copies the splinters, so two objects bear the name, and strips the crate's body,
		// collider and force.
		Assert.Equal(2, Object.FindObjectsOfType<Transform>().Count(t => t.gameObject.name == "Splinters"));
		Assert.False(crate.objectBeforeCollision.activeSelf);
		Assert.True(crate.objectAfterCollision.activeSelf);
		Assert.Null(crate.GetComponent<Rigidbody>());
		Assert.Null(crate.GetComponent<Collider>());
		Assert.Null(crate.GetComponent<ConstantForce>());
		Engine.Run(1f);
		// A second later the copy is gone, matching effectMaxLength.
		Assert.Equal(1, Object.FindObjectsOfType<Transform>().Count(t => t.gameObject.name == "Splinters"));
		Assert.Null(crate.objectAfterCollision.GetComponent<Rigidbody>());

		// Thirty steps of 0.2 carry the probe from z -3 to 3, through the billboard at z 0.
		for(int i = 0; i < 30; i++)
		{
			probe.transform.position += new Vector3(0f, 0f, 0.2f);
			Engine.Frame();
		}
		Assert.True(billboard.holeObject.gameObject.activeSelf);
		Near(new Vector3(1f, 4f, billboard.holeObject.position.z), billboard.holeObject.position);
		// The hit's fractions across the surface are (1+5)/10 = 0.6 and (4-3)/4 = 0.25; the front
		// offsets are one minus these, 0.4 and 0.75, while the back keeps 0.6.
		Assert.Equal(0.4f, billboard.frontSideMat.textureOffsets["_Hole"].x, 3);
		Assert.Equal(0.75f, billboard.frontSideMat.textureOffsets["_Hole"].y, 3);
		Assert.Equal(0.6f, billboard.backSideMat.textureOffsets["_Hole"].x, 3);
		Assert.Same(billboard.frontSideMat, billboard.frontSide.material);
		// One tear sound, though the probe overlaps the trigger for several frames.
		Assert.Single(billboard.GetComponent<AudioSource>().oneShots);
	}
}
