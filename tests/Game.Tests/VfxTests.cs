/*
 * Each test passes a newline-separated command script to Host.Run and gets back all printed
 * results as one string. In the script, load reads a scene file, run and wait move time forward,
 * and pos, set and object change objects before or between prints. The assertions search the
 * returned string for exact lines. Where a value is random, they pull the number out with a
 * regular expression and check its range instead. Each test builds its own run from its loaded
 * file.
 */
using System.Globalization;
using System.Text.RegularExpressions;
using Xunit;

public class VfxTests
{
	[Fact]
	public void V1_ShockwaveChainHurtsAndSpawnsUntilCountRunsOut()
	{
		// The waits and prints alternate so the first wave clone is seen before the second spawns.
		// The last wait lets the damage land and the clones expire, so health reads 100 at first
		// and 70 after the chain.
		string output = Host.Run(@"load shockwave.txt
run 1
print Target.Actor.healthPoint
wait 0.2
print WaveA(Clone)Local
wait 0.2
print WaveB(Clone)Local
wait 0.4
print Target.Actor.healthPoint
print WaveA(Clone)Local");
		Assert.Contains("Target.Actor.healthPoint = 100", output);
		Assert.Contains("WaveA(Clone)Local: active=true pos=2,0,0", output);
		Assert.Contains("WaveB(Clone)Local: active=true pos=4,0,0", output);
		Assert.Contains("Target.Actor.healthPoint = 70", output);
		// The text "no object in" is printed for a path that no longer resolves, so this checks
		// that the clone was removed and not just deactivated.
		Assert.Contains("no object in WaveA(Clone)Local", output);
	}

	[Fact]
	public void V1_ShockwaveOnFrameEnterSpawnsAtItsFrameAndTurnsItsColliderOff()
	{
		// The set lines come before run 5, so the frame-entry mode and frame number are in place
		// before the shockwave's first update. The collider must still be on after five frames and
		// off after three more.
		string output = Host.Run(@"load shockwave.txt
set Wave.Shockwave.CreateShockWaveOnFrameEnter true
set Wave.Shockwave.frame 3
run 5
print WaveLocal.BoxCollider.enabled
run 3
print WaveLocal.BoxCollider.enabled
print WaveA(Clone)Local");
		Assert.Contains("WaveLocal.BoxCollider.enabled = true", output);
		Assert.Contains("WaveLocal.BoxCollider.enabled = false", output);
		Assert.Contains("WaveA(Clone)Local: active=true pos=2,0,0", output);
	}

	[Fact]
	public void V1_StompChainMirroredAfterItsDelay()
	{
		string output = Host.Run(@"load stomp.txt
run 3
print StompLocal.ShockwaveStomp.SpawnOnce
wait 0.1
print StompA(Clone)Local
print StompA(Clone)Local.Transform.localScale
wait 0.12
print StompB(Clone)Local
wait 0.5
print Target.Actor.healthPoint
print StompA(Clone)Local");
		Assert.Contains("StompLocal.ShockwaveStomp.SpawnOnce = true", output);
		Assert.Contains("StompA(Clone)Local: active=true pos=-2,0,0", output);
		// The negative x in localScale, together with the negative x positions of both clones,
		// shows that the chain spawns toward negative x.
		Assert.Contains("StompA(Clone)Local.Transform.localScale = -1,1,1", output);
		Assert.Contains("StompB(Clone)Local: active=true pos=-4,0,0", output);
		Assert.Contains("Target.Actor.healthPoint = 70", output);
		Assert.Contains("no object in StompA(Clone)Local", output);
	}

	[Fact]
	public void V2_LightningStrikePlaysItsCascade()
	{
		// print accepts a slash path (Sky/Strike) as well as a bare name. Across the waits the
		// label must step through Hit, Explode, Shield and END_OF_FRAME before the object is gone.
		string output = Host.Run(@"load lightning.txt
run 2
print Sky/Strike.SwfexPlayer.currentLabel
wait 0.6
print Strike.SwfexPlayer.currentLabel
wait 0.5
print Strike.SwfexPlayer.currentLabel
wait 0.45
print Strike.SwfexPlayer.currentLabel
wait 0.35
print Strike");
		Assert.Contains("Sky/Strike.SwfexPlayer.currentLabel = Hit", output);
		Assert.Contains("Strike.SwfexPlayer.currentLabel = Explode", output);
		Assert.Contains("Strike.SwfexPlayer.currentLabel = Shield", output);
		Assert.Contains("Strike.SwfexPlayer.currentLabel = END_OF_FRAME", output);
		Assert.Contains("no object in Strike", output);
	}

	[Fact]
	public void V3_ExplosionPlaysHurtsInItsRadiusAndIsDestroyed()
	{
		// No run comes before the first wait, so time alone brings on the explosion. Target must
		// drop to 75 while Far keeps 100.
		string output = Host.Run(@"load selfdestruct.txt
wait 1.3
print Boom(Clone).SwfexPlayer.currentLabel
print Target.Actor.healthPoint
print Far.Actor.healthPoint
wait 0.5
print Boom(Clone).SphereCollider.enabled
wait 1.5
print Boom(Clone)");
		Assert.Contains("Boom(Clone).SwfexPlayer.currentLabel = Explosion_M_1", output);
		Assert.Contains("Target.Actor.healthPoint = 75", output);
		Assert.Contains("Far.Actor.healthPoint = 100", output);
		Assert.Contains("Boom(Clone).SphereCollider.enabled = false", output);
		Assert.Contains("no object in Boom(Clone)", output);
	}

	[Fact]
	public void V4_IceRevealMovesOffsetAndTrailThenNextEvent()
	{
		// The wall is sampled twice after the walker is placed at the origin. At 0.25 s the trail
		// is active at x 14 and sound is playing. After 0.4 s more, the offset has reached 4, the
		// trail sits inactive at 18, the sound has stopped and the collider is on.
		string output = Host.Run(@"load icereveal.txt
run 2
pos Walker 0 0 0
wait 0.25
print IceWall.MeshRenderer.material.props
print IceWall/Trail
print IceWall.AudioSource.isPlaying
print IceBit(Clone).SwfexPlayer.playing
wait 0.4
print IceWall.MeshRenderer.material.props
print IceWall/Trail
print IceWall.AudioSource.isPlaying
print IceWall.BoxCollider.enabled");
		Assert.Contains("[_Offset, 2]", output);
		Assert.Contains("IceWall/Trail: active=true pos=14,0,0", output);
		Assert.Contains("IceWall.AudioSource.isPlaying = true", output);
		Assert.Contains("IceBit(Clone).SwfexPlayer.playing = true", output);
		Assert.Contains("[_Offset, 4]", output);
		Assert.Contains("IceWall/Trail: active=false pos=18,0,0", output);
		Assert.Contains("IceWall.AudioSource.isPlaying = false", output);
		Assert.Contains("IceWall.BoxCollider.enabled = true", output);
	}

	[Fact]
	public void V5_ForegroundFadesWhilePlayerBehindAndComesBack()
	{
		string output = Host.Run(@"load foreground.txt
run 2
pos Walker 0 0 0
wait 1.2
print Pillar.MeshRenderer.material.color
pos Walker 20 0 0
wait 1.2
print Pillar.MeshRenderer.material.color
print Bush.tk2dSprite.color
pos Walker 40 0 0
wait 1.2
print Bush.tk2dSprite.color");
		// Colours are compared as exact strings, so the faded alpha must print as 0.498 and the
		// restored one as 1.
		Assert.Contains("Pillar.MeshRenderer.material.color = 1,1,1,0.498", output);
		Assert.Contains("Pillar.MeshRenderer.material.color = 1,1,1,1", output);
		Assert.Contains("Bush.tk2dSprite.color = 1,1,1,0.498", output);
		Assert.Contains("Bush.tk2dSprite.color = 1,1,1,1", output);
	}

	[Fact]
	public void V5_ModelFadeReenteredWhileFadingBackFadesAgain()
	{
		// The walker steps away for only 0.2 s before returning. Returning must start the fade
		// again, so the pillar settles at the faded colour after the next 1.2 s.
		string output = Host.Run(@"load foreground.txt
run 2
pos Walker 0 0 0
wait 1.2
pos Walker -10 0 0
wait 0.2
pos Walker 0 0 0
wait 1.2
print Pillar.MeshRenderer.material.color");
		Assert.Contains("Pillar.MeshRenderer.material.color = 1,1,1,0.498", output);
	}

	[Fact]
	public void V6_SceneryScriptsChangeTheirRenderersAndTransforms()
	{
		// The object command creates Lamp2 with a MeshRenderer and RandomGlow. The set lines then
		// give it a material by @ path, a colour and a range, all before the first run.
		string output = Host.Run(@"load views.txt
object Lamp2 MeshRenderer RandomGlow
set Lamp2.MeshRenderer.sharedMaterial @Materials/Glow
set Lamp2.RandomGlow.glowColor 0,0,1,1
set Lamp2.RandomGlow.glowRange 0.85,3
run 4
print Grass.MeshRenderer.material.shader
print Grass.MeshRenderer.material.props
print Pond.MeshRenderer.material.props
print Puddle.MeshRenderer.material.props
print Tiles.MeshRenderer.material.mainTextureScale
print Sign.MeshFilter.sharedMesh.uv
print Sign.MeshRenderer.sharedMaterial.props
print BeetleLocal/Mount.Transform.localPosition
run 4
print BeetleLocal/Mount.Transform.localPosition
wait 2
print Lamp.Transform.eulerAngles
print Lamp.MeshRenderer.material.props
print Lamp2.MeshRenderer.material.props");
		Assert.Contains("Grass.MeshRenderer.material.shader = IxroTo/Swaying", output);
		Assert.Contains("[_Wide, 2]", output);
		Assert.Contains("[_Frequency, 3]; [_Buoyancy, 300]", output);
		Assert.Contains("Puddle.MeshRenderer.material.props = []", output);
		Assert.Contains("Tiles.MeshRenderer.material.mainTextureScale = 4,2", output);
		Assert.Contains("Sign.MeshFilter.sharedMesh.uv = [0.25,0.5; 0.25,1; 0.75,0.5; 0.75,1]", output);
		Assert.Contains("[_MainTex_ST_offset, (0.1, 0.2)]; [_MainTex_ST_scale, (0.3, 0.4)]", output);
		Assert.Contains("BeetleLocal/Mount.Transform.localPosition = 0,1,0", output);
		Assert.Contains("BeetleLocal/Mount.Transform.localPosition = 0,2,0", output);
		// Lamp's facing is random, so the test captures the printed angles. It requires them to
		// differ from 30,30,30 and keeps each axis between 20 and 40.
		Match facing = Regex.Match(output, @"Lamp.Transform.eulerAngles = (.*)");
		Assert.NotEqual("30,30,30", facing.Groups[1].Value);
		Assert.All(facing.Groups[1].Value.Split(','), a => Assert.InRange(float.Parse(a, CultureInfo.InvariantCulture), 20f, 40f));
		// The regex escapes the brackets and captures only the _Level number that follows the
		// fixed _Color. Parsing with InvariantCulture reads the decimal point the same way under
		// any locale.
		Match glow = Regex.Match(output, @"\[_Color, RGBA\(1.000, 0.500, 0.000, 1.000\)\]; \[_Level, ([0-9.]+)\]");
		Assert.InRange(float.Parse(glow.Groups[1].Value, CultureInfo.InvariantCulture), 0.2f, 0.8f);
		// Lamp2's level must fall between 0.85 and 1. The lower bound matches the minimum of the
		// glowRange set above.
		Match glow2 = Regex.Match(output, @"Lamp2.MeshRenderer.material.props = \[\[_Color, RGBA\(0.000, 0.000, 1.000, 1.000\)\]; \[_Level, ([0-9.]+)\]");
		Assert.InRange(float.Parse(glow2.Groups[1].Value, CultureInfo.InvariantCulture), 0.85f, 1f);
	}
}
