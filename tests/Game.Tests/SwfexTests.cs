using Xunit;

public class SwfexTests
{
	[Fact]
	public void S1_S3_LoadsTheBlankAssetAndDrawsItsFrame()
	{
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
		Assert.Contains("labelList.Count = 189", output);
		Assert.Contains("frameTotal = 1134", output);
		Assert.Contains("currentLabelS = {label=Idle frameStart=1 frameEnd=6 animationFrameStart=0 animationFrameEnd=5 isLoop=true}", output);
		Assert.Contains("mesh.vertexCount = 4", output);
		Assert.Contains("materials = [SwfexMatEnd]", output);
		Assert.Contains("Ghost.SwfexPlayer.labelList = null", output);
	}

	[Fact]
	public void S2_PlaysOnceOrLoopsAndRaisesLabelEndAndFrameEnter()
	{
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
		Assert.Contains("Once.SwfexPlayer.currentFrameF = 12", output);
		Assert.Contains("Once.EffectPlayer.AnimationEndFlag = true", output);
		Assert.Contains("WaveLocal.SwfexPlayer.currentFrameF = 7.5", output);
		Assert.Contains("WaveLocal.BoxCollider.enabled = false", output);
	}

	[Fact]
	public void S4_PooledEffectGoesBackToItsPoolAtItsEnd()
	{
		string output = Host.Run(@"object Dust SwfexPlayer SwfEffectAnimation
set Dust.SwfexPlayer.swfexName Blank
set Dust.SwfEffectAnimation.swfex @Dust
set Dust.SwfEffectAnimation.poolKeyword SuperComboEffect
prefab Dust
object Pool PoolManager
set Pool.PoolManager.prefabList[0].keyword SuperComboEffect
set Pool.PoolManager.prefabList[0].poolObject @Dust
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
		Assert.Contains("PoolHolder/Dust(Clone): active=true pos=0,1,0", output);
		Assert.Contains("currentLabel = EFX_JUMP", output);
		Assert.Contains("PoolHolder/Dust(Clone): active=false pos=10000,10000,10000", output);
	}

	[Fact]
	public void S6_CutsceneTriggerPlaysItsMovieOnceThenTheNextEvent()
	{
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
		Assert.Contains("components=[Transform, SwfexImporter, SwfexPlayer, MeshRenderer, MeshFilter]", output);
	}
}
