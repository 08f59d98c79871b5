/*
 * Tests the Swfex animation player, its binary readers and the element effect controllers.
 * SwfexTests drives scripts through Host.Run like the player tests. SwfexReaderTests writes small
 * asset files into fresh folders under Resources.Root/Swfex and loads them through SwfexPlayer and
 * SwfexAsset. SwfexEffectControllerTests builds objects directly in the test process and steps the
 * engine frame by frame. Fields on new components are set between DeferAwake = true and
 * FlushAwake, so they are already in place when the deferred setup is flushed.
 */
using Xunit;

public class SwfexTests
{
	[Fact]
	public void S1_S3_LoadsTheBlankAssetAndDrawsItsFrame()
	{
		// Hero loads the Blank asset. Ghost names an asset that has no data.
		string output = Host.Run(@"object Hero SwfexPlayer
set Hero.SwfexPlayer.swfexName Blank
object Ghost SwfexPlayer
set Ghost.SwfexPlayer.swfexName Missing
run 1
print Hero.SwfexPlayer.labelList.Count
print Hero.SwfexPlayer.frameTotal
print Hero.SwfexPlayer.currentLabelS
print Hero.MeshFilter.mesh.vertexCount
print Hero.MeshRenderer.materials
print Ghost.SwfexPlayer.labelList");
		// These counts and the Idle label describe the Blank asset's data.
		Assert.Contains("labelList.Count = 194", output);
		Assert.Contains("frameTotal = 3138", output);
		Assert.Contains("currentLabelS = {label=Idle frameStart=1 frameEnd=6 animationFrameStart=0 animationFrameEnd=5 isLoop=true}", output);
		// A single drawn frame of Blank builds a four-vertex mesh with one material.
		Assert.Contains("mesh.vertexCount = 4", output);
		Assert.Contains("materials = [SwfexMatEnd]", output);
		// A missing asset leaves labelList null instead of an empty list.
		Assert.Contains("Ghost.SwfexPlayer.labelList = null", output);
	}

	[Fact]
	public void S2_PlaysOnceOrLoopsAndRaisesLabelEndAndFrameEnter()
	{
		// Once plays the Walk label a single time through EffectPlayer. Wave loops Walk and turns
		// its shockwave collider on when frame 3 is entered. The printed path WaveLocal shows the
		// object is read under that name.
		string output = Host.Run(@"object Once SwfexPlayer AnimationController NetworkView EffectPlayer
set Once.SwfexPlayer.swfexName Blank
set Once.EffectPlayer.animLabel Walk
object Wave SwfexPlayer AnimationController NetworkView Shockwave BoxCollider
set Wave.SwfexPlayer.swfexName Blank
set Wave.AnimationController.movieClip @Wave
set Wave.Shockwave.animLabel Walk
set Wave.Shockwave.loop true
set Wave.Shockwave.CreateShockWaveOnFrameEnter true
set Wave.Shockwave.frame 3
run 2
print Once.EffectPlayer.AnimationEndFlag
print WaveLocal.BoxCollider.enabled
wait 0.5
print Once.SwfexPlayer.currentFrameF
print Once.EffectPlayer.AnimationEndFlag
print WaveLocal.SwfexPlayer.currentFrameF
print WaveLocal.BoxCollider.enabled");
		Assert.Contains("Once.EffectPlayer.AnimationEndFlag = false", output);
		Assert.Contains("WaveLocal.BoxCollider.enabled = true", output);
		// After half a second the one-shot player has reached frame 12 and raised its end flag.
		// The looping one has wrapped to frame 7.5, and its collider is off again.
		Assert.Contains("Once.SwfexPlayer.currentFrameF = 12", output);
		Assert.Contains("Once.EffectPlayer.AnimationEndFlag = true", output);
		Assert.Contains("WaveLocal.SwfexPlayer.currentFrameF = 7.5", output);
		Assert.Contains("WaveLocal.BoxCollider.enabled = false", output);
	}

	[Fact]
	public void S2_HitFreezePausesThePlayersAnimationThenResumes()
	{
		// The first ground attack's endDelayDuration is 0.5, and the Grunt stands 3 units ahead,
		// so the punch lands and freezes the animation.
		string output = Host.Run(@"load session.txt
load enemy.txt
pos Grunt 3 0 0
set Dusty(Clone)Local0/MeleeBox/Ground_L1.MeleeAttackDatablock.endDelayDuration 0.5
run 2
key press LeftArrow
run 8
print Dusty(Clone)Local0/Animation.SwfexPlayer.fps
print Dusty(Clone)Local0/Animation.SwfexPlayer.currentFrameF
wait 0.3
print Dusty(Clone)Local0/Animation.SwfexPlayer.currentFrameF
wait 0.5
print Dusty(Clone)Local0/Animation.SwfexPlayer.fps");
		// During the freeze fps is 0, and currentFrameF stays 105 across a 0.3 second wait.
		Assert.Contains("SwfexPlayer.fps = 0\nDusty(Clone)Local0/Animation.SwfexPlayer.currentFrameF = 105\nDusty(Clone)Local0/Animation.SwfexPlayer.currentFrameF = 105\n", output);
		// EndsWith checks that the last print, after the freeze, has fps back at 30.
		Assert.EndsWith("SwfexPlayer.fps = 30\n", output);
	}

	[Fact]
	public void S4_PooledEffectGoesBackToItsPoolAtItsEnd()
	{
		// an Actor lands: Actor.PlayLandEffect takes the dust from the pool and plays EFX_JUMP
		string output = Host.Run(@"load swfex_pool.txt
object Floor BoxCollider
set Floor.BoxCollider.size 20,1,20
pos Floor 0 -0.5 0
object Hero Actor CharacterController CharacterMotor NetworkView
object Hero/Animation SwfexPlayer AnimationController NetworkView
set Hero/Animation.SwfexPlayer.swfexName Blank
pos Hero 0 3 0
run 40
print PoolHolder/Dust(Clone)
print PoolHolder/Dust(Clone).SwfexPlayer.currentLabel
run 12
print PoolHolder/Dust(Clone)");
		// The dust is taken from PoolHolder and shown where the Actor landed.
		Assert.Contains("PoolHolder/Dust(Clone): active=true pos=0,1,0", output);
		Assert.Contains("currentLabel = EFX_JUMP", output);
		// After 12 more frames the dust is back in the pool, inactive, at 10000,10000,10000.
		Assert.Contains("PoolHolder/Dust(Clone): active=false pos=10000,10000,10000", output);
	}

	[Fact]
	public void S6_CutsceneTriggerPlaysItsMovieOnceThenTheNextEvent()
	{
		// swfex_cutscene.txt supplies the Hero, the Movie, the Cutscene trigger and the Wall.
		// Placing the Hero at the origin starts the movie.
		string output = Host.Run(@"load swfex_cutscene.txt
pos Hero 0 0 0
run 2
print Movie.SwfexPlayer.currentLabel
print Wall.BoxCollider.enabled
wait 0.25
print Cutscene.SwfexPlayerTrigger.swf
print Wall.BoxCollider.enabled");
		Assert.Contains("Movie.SwfexPlayer.currentLabel = Open", output);
		Assert.Contains("Wall.BoxCollider.enabled = true", output);
		// Clearing swf after the movie keeps the cutscene from playing a second time. The wall's
		// collider is switched off as the next event.
		Assert.Contains("Cutscene.SwfexPlayerTrigger.swf = null", output);
		Assert.Contains("Wall.BoxCollider.enabled = false", output);
		Assert.DoesNotContain("Exception", output);
	}

	[Fact]
	public void S7_ImporterAddsASwfexPlayer()
	{
		string output = Host.Run(@"object Imp SwfexImporter
run 1
print Imp");
		// The importer adds a SwfexPlayer, and that player brings a MeshRenderer and a MeshFilter.
		Assert.Contains("components=[Transform, SwfexImporter, SwfexPlayer, MeshRenderer, MeshFilter]", output);
	}
}

// The Swfex readers and the mesh build on data written here in the readers' layout
// (little-endian int/float, one-byte bool, int-counted UTF-8 string).
public class SwfexReaderTests
{
	/// <summary>
	/// Begin re-creates this stream for each file. Save writes out the whole buffer.
	/// </summary>
	System.IO.MemoryStream ms;
	System.IO.BinaryWriter w;
	void Begin() { ms = new System.IO.MemoryStream(); w = new System.IO.BinaryWriter(ms); }
	/// <summary>
	/// Writes a length-counted UTF-8 string: the byte count as an int, then the bytes.
	/// </summary>
	void Str(string s) { byte[] b = System.Text.Encoding.UTF8.GetBytes(s); w.Write(b.Length); w.Write(b); }
	/// <summary>
	/// Writes a four-byte section marker whose third byte is the given letter.
	/// </summary>
	void Mark(char c) { w.Write(new byte[] { 169, 115, (byte)c, 42 }); }
	void Floats(int n, float v) { for (int i = 0; i < n; i++) w.Write(v); }
	/// <summary>
	/// Each file goes to root/name/name+part, the layout the loaders read from.
	/// </summary>
	void Save(string name, string part) { System.IO.File.WriteAllBytes(System.IO.Path.Combine(root, name, name + part), ms.ToArray()); }
	/// <summary>
	/// A label file starts with three floats of 30. The items alternate start frame (int) and label
	/// name (string), in the order given.
	/// </summary>
	void Labels(string name, params object[] items) { Begin(); Floats(3, 30f); foreach (object o in items) { if (o is int) w.Write((int)o); else Str((string)o); } Save(name, "_label.bytes"); }
	string root = System.IO.Path.Combine(UnityEngine.Resources.Root, "Swfex");

	[Fact]
	public void ReadsMarkersLabelRenamesEOFAndBuildsTheMesh()
	{
		// Random folder names keep runs apart. The finally block deletes both folders even when an
		// assert fails.
		string folder = "T" + System.Guid.NewGuid().ToString("N"), other = folder + "b";
		System.IO.Directory.CreateDirectory(System.IO.Path.Combine(root, folder));
		System.IO.Directory.CreateDirectory(System.IO.Path.Combine(root, other));
		try
		{
			// renames, "…Loop", and the name after the last end never stored
			Labels(folder, 1, "MoveLoop", 2, "StunDie", 3, "Die", 4, "Light hit Recover", 5, "HeavyDamageExit", 7, "never");
			// The cluster file has one entry, "tex", an int 0 and four floats of 0.5. It is
			// followed by an empty atlas image.
			Begin(); w.Write(1); Str("tex"); w.Write(0); Floats(4, 0.5f);
			Save(folder, "_cluster.bytes");
			Begin(); Save(folder, "_atlas_0.png");
			// The mesh section holds a count of 8 and eight floats, which shows up as vertexCount
			// 8.
			Begin(); Mark('v'); w.Write(8); Floats(8, 1f);
			Save(folder, "_mesh.bytes");
			// Frame 1 holds a shape ('s') and an element ('m') that uses "tex", so it has content
			// to draw. Frames 2 to 6 are markers only, so frameTotal comes out as 6.
			Begin(); Mark('f'); w.Write(1); Mark('s'); w.Write(7); w.Write(new byte[3]); Floats(6, 1f);
			Mark('m'); w.Write(0); Str("tex"); w.Write(0); Floats(8, 1f); Floats(6, 0.5f);
			for (int f = 2; f <= 6; f++) { Mark('f'); w.Write(f); }
			Save(folder, "_anim.bytes");

			UnityEngine.GameObject go = new UnityEngine.GameObject("P");
			UnityEngine.Engine.DeferAwake = true;
			SwfexPlayer player = go.AddComponent<SwfexPlayer>();
			player.swfexName = folder;
			UnityEngine.Engine.FlushAwake();
			UnityEngine.Engine.DeferAwake = false;
			// Five labels remain from six entries, renamed. The last label, starting at 5, ends at
			// 6 because the unstored "never" starts at 7.
			Assert.Equal("Walk HeavyDamageDie HeavyDamageLand Damage HeavyDamageRecover",
				string.Join(" ", player.labelList.ConvertAll(l => l.label)));
			Assert.True(player.labelList[0].isLoop);
			Assert.Equal(6, player.labelList[4].frameEnd);
			Assert.Equal(6, player.frameTotal);
			Assert.Equal(8, player.mMesh.vertexCount);
			// Two submeshes go with the two materials listed next.
			Assert.Equal(2, player.mMesh.subMeshCount);
			Assert.Equal("SwfexMatEnd SwfexMatCPU", string.Join(" ", System.Array.ConvertAll(go.GetComponent<UnityEngine.MeshRenderer>().materials, m => m.name)));

			// one label then EOF: frames 1..start-1; an element outside a shape aborts
			Labels(other, 5, "Only");
			// The mesh file is empty, and the anim file is an 'm' marker with no shape before it.
			// The lone label "Only" at 5 spans frames 1 to 4 once the end of the file is reached.
			Begin(); Save(other, "_mesh.bytes");
			Mark('m'); Save(other, "_anim.bytes");
			SwfexAsset asset = new SwfexAsset(2048);
			// The log is cleared so the error check below sees only this load's messages.
			UnityEngine.Engine.Log.Clear();
			Assert.False(asset.LoadBinary(other));
			Assert.Equal("Only 1-4", asset.labelList[0].label + " " + asset.labelList[0].frameStart + "-" + asset.labelList[0].frameEnd);
			Assert.Contains("Error: " + other + "'s FOUND HANGING ELEMENT WITHOUT SHAPE! ABORT", UnityEngine.Engine.Log);
		}
		finally
		{
			System.IO.Directory.Delete(System.IO.Path.Combine(root, folder), true);
			System.IO.Directory.Delete(System.IO.Path.Combine(root, other), true);
		}
	}
}

// The element effect controllers have no caller but Player.Init/ElementUnlock and MeleeBox: Dusty's slash plays from
// prefabs.txt's pooled effect; the rest of the calls the test makes in the host's process, on the engine stand-in.
public class SwfexEffectControllerTests
{
	/// <summary>
	/// Adds a NetworkView next to the component, as every object built here needs it.
	/// </summary>
	static T Make<T>(string name) where T : UnityEngine.Component
	{
		UnityEngine.GameObject go = new UnityEngine.GameObject(name);
		T c = go.AddComponent<T>();
		go.AddComponent<UnityEngine.NetworkView>();
		return c;
	}

	[Fact]
	public void S5_ElementEffectPlaysFromItsPoolAndFades()
	{
		// The pooled slash is checked through a full session first. Engine.Reset then clears
		// everything before the objects are built by hand.
		Assert.Contains("ElementEffect(Clone).SwfexPlayer.currentLabel = DustyMeleeAttack", Host.Run(@"load session.txt
run 30
key press LeftArrow
run 3
print ElementEffect(Clone).SwfexPlayer.currentLabel"));
		UnityEngine.Engine.Reset();
		Make<PoolManager>("Pool");
		UnityEngine.GameObject fx = new UnityEngine.GameObject("FireFx");
		UnityEngine.Engine.DeferAwake = true;
		SwfexPlayer prefab = fx.AddComponent<SwfexPlayer>();
		prefab.swfexName = "Blank";
		SwfEffectAnimation anim = fx.AddComponent<SwfEffectAnimation>();
		anim.swfex = prefab;
		anim.poolKeyword = "FireFx";
		UnityEngine.Engine.FlushAwake();
		UnityEngine.Engine.DeferAwake = false;
		// The prefab is inactive and marked as an asset, so a visible effect can only be a copy
		// taken from the pool.
		fx.SetActive(false);
		UnityEngine.Engine.MakeAsset(fx);

		ElementSwfexEffectController ctrl = Make<ElementSwfexEffectController>("Effects");
		ctrl.effectPrefabFire = prefab;
		UnityEngine.Transform target = new UnityEngine.GameObject("Target").transform;
		target.localScale = new UnityEngine.Vector3(2, 2, 2);
		// The target's scale of 2 is set first so that played copies can be checked against it.
		ctrl.InitElement(ElementType.Fire, 5);
		ctrl.SetTarget(target);
		// Counts the SwfexPlayers whose objects are active in the hierarchy. The inactive prefab
		// does not count.
		int Active() { return System.Array.FindAll(UnityEngine.Object.FindObjectsOfType<SwfexPlayer>(), p => p.gameObject.activeInHierarchy).Length; }

		// The Fire "Hit" label lasts 0.2 seconds, compared to three decimal places.
		Assert.Equal(0.2f, ctrl.GetAnimationDuration(ElementType.Fire, "Hit"), 3);
		Assert.Equal(0, Active());
		ctrl.PlayEffect(ElementType.Fire, "Hit", "", "", false, false, true);
		SwfexPlayer played = System.Array.Find(UnityEngine.Object.FindObjectsOfType<SwfexPlayer>(), p => p.gameObject.activeInHierarchy);
		Assert.Equal("Hit", played.currentLabel);
		// The played copy takes the label and the target's x scale of 2.
		Assert.Equal(2f, played.transform.localScale.x);
		ctrl.CancelEffect();
		for (int i = 0; i < 15; i++) UnityEngine.Engine.Step();
		// After CancelEffect and 15 steps the copy's colour transform has faded to clear.
		Assert.Equal(UnityEngine.Color.clear, played.colorTransform);

		// tk2d: own pools, clips from the sprite's library; a held effect is put away by StopEffect once its clip is done
		tk2dSpriteAnimation library = new UnityEngine.GameObject("IceLibrary").AddComponent<tk2dSpriteAnimation>();
		// The library has one eight-frame clip named Slash.
		library.clips = new[] { new tk2dSpriteAnimationClip { name = "Slash", frames = new tk2dSpriteAnimationFrame[8] } };
		tk2dSpriteAnimator sprite = new UnityEngine.GameObject("Ice").AddComponent<tk2dSpriteAnimator>();
		sprite.Library = library;
		sprite.gameObject.AddComponent<SwfEffectAnimation>().swf = sprite;
		sprite.transform.parent = new UnityEngine.GameObject("IceRoot").transform;
		UnityEngine.Engine.MakeAsset(sprite.transform.parent.gameObject);
		ElementEffectController tk = Make<ElementEffectController>("Tk2dEffects");
		tk.effectPrefabIce = sprite;
		tk.InitElement(ElementType.Ice, 2);
		tk.SetTarget(target);
		// An unknown clip name plays nothing.
		tk.PlayEffect(ElementType.Ice, "Missing", "", "", false, true);
		Assert.DoesNotContain(UnityEngine.Object.FindObjectsOfType<tk2dSpriteAnimator>(), a => a.Playing);
		tk.PlayEffect(ElementType.Ice, "Slash", "", "", false, true);
		tk2dSpriteAnimator shown = System.Array.Find(UnityEngine.Object.FindObjectsOfType<tk2dSpriteAnimator>(), a => a.Playing);
		Assert.Equal("Slash", shown.CurrentClip.name);
		// 20 steps pass before StopEffect, and after it the shown sprite is inactive with nothing
		// logged.
		for (int i = 0; i < 20; i++) UnityEngine.Engine.Step();
		tk.StopEffect();
		Assert.False(shown.gameObject.activeSelf);
		Assert.Empty(UnityEngine.Engine.Log);
	}
}
