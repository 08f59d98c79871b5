using Xunit;

// Bosses (E6-E11) against the player the menus put in stage 1.
public class BossTests
{
	[Fact]
	public void E6_HippoApproachesAttacksByPhaseSlamsAndCallsLightning()
	{
		string output = Host.Run(@"load session.txt
load boss_hippo.txt
pos Hippo 45 0 0
run 150
print HippoLocal
print Dusty(Clone)Local0.Player.healthPoint
run 50
print HippoLocal/Animation.SwfexPlayer.currentLabel
set HippoLocal.BossHippo.healthPoint 70
run 2
print HippoLocal.BossHippo.PhaseNumber
set HippoLocal.BossHippo.healthPoint 40
wait 6.2
print HippoAoeEffect
print HippoAoeEffect.ParticleSystem.isPlaying
wait 2.5
print HippoLocal.BossHippo.PhaseNumber
print HippoLocal/Animation.SwfexPlayer.currentLabel
print HippoLocal
wait 2
print HippoLocal/Animation.SwfexPlayer.currentLabel
print HippoAoeEffect.ParticleSystem.isPlaying
print Dusty(Clone)Local0.Player.healthPoint
wait 25.1
print HippoLocal/Animation.SwfexPlayer.currentLabel
print HippoAoeEffect.ParticleSystem.isPlaying
wait 36
print HippoLocal.BossHippo.previousState
print HippoLocal.BossHippo.currentState
print Lightning(Clone)
print LightningMark(Clone)");
		// runs in to 28.4 (attack range 10-30), swipes (pattern 0, 5), then Attack2 half a second later (pattern 1), whose
		// frames 175-178 raise the dust at its box; 70% is phase 2, 40% phase 3 whose pattern jumps and slams on landing (5),
		// raises the dust again at frame 767 of the landing, then plays Electricity attack: past its frame 1029 the hippo
		// calls lightning (each marked first) till the label ends, and stands stunned
		Assert.Contains("HippoLocal: active=true pos=28.4,0,0", output);
		Assert.Contains("Player.healthPoint = 45", output);
		Assert.Contains("currentLabel = Attack2\n", output);
		Assert.Contains("PhaseNumber = 1", output);
		Assert.Contains("HippoAoeEffect: active=true pos=10.4,3,0 tag=Untagged components=[Transform, ParticleSystem, MeshRenderer]\nHippoAoeEffect.ParticleSystem.isPlaying = true", output);
		Assert.Contains("PhaseNumber = 2", output);
		Assert.Matches(@"currentLabel = JumpSlam\nHippoLocal: active=true pos=28.4,[3-7]\.", output);
		Assert.Contains("currentLabel = JumpSlam Land\nHippoAoeEffect.ParticleSystem.isPlaying = false\nDusty(Clone)Local0.Player.healthPoint = 35", output);
		Assert.Contains("currentLabel = JumpSlam Land\nHippoAoeEffect.ParticleSystem.isPlaying = true", output);
		Assert.Contains("previousState = ElectricAttack\nHippoLocal.BossHippo.currentState = Stunned", output);
		Assert.Contains("Lightning(Clone): active=true pos=1.575,", output);
		Assert.Contains("LightningMark(Clone): active=true pos=21.575,-27,", output);
		// a player in front closer than its attack distance (10): the hippo backs away
		string close = Host.Run(@"load session.txt
load boss_hippo.txt
pos Hippo -6 0 0
run 40
print HippoLocal");
		Assert.Contains("HippoLocal: active=true pos=-10.7", close);
	}

	[Fact]
	public void E7_BossEnemyBlocksHalfTheHitAfterSixHitsThenDies()
	{
		string output = Host.Run(@"load session.txt
load boss_hippo.txt
pos Hippo 12 0 0
set Hippo.BossHippo.IntervalTime [9 9;0.5 0.5;0.5 0.5]
set Hippo.BossHippo.healthPoint 400
set Hippo.BossHippo.maxHealthPoint 400
key down D
run 60
key up D
key press LeftArrow
run 20
key press LeftArrow
run 20
key press LeftArrow
run 20
key press LeftArrow
run 20
key press LeftArrow
run 20
key press LeftArrow
run 20
print HippoLocal.BossHippo.healthPoint
set HippoLocal.BossHippo.healthPoint 290
run 2
key press LeftArrow
run 4
print HippoLocal.BossHippo.currentState
run 6
print HippoLocal.BossHippo.healthPoint
run 20
set HippoLocal.BossHippo.healthPoint 4
key press LeftArrow
run 10
print HippoLocal.BossHippo.currentState
run 20
print HippoLocal/Animation.SwfexPlayer.currentLabel
run 180
print HippoLocal");
		// six hits of 10 while it waits out its 9 s interval; at 72.5% (phase 2) it blocks: the next hit takes 5;
		// the last hit drops it (Dead Pause, then Hit Land) and it is removed 3 s later
		Assert.Contains("HippoLocal.BossHippo.healthPoint = 340", output);
		Assert.Contains("HippoLocal.BossHippo.currentState = Block", output);
		Assert.Contains("HippoLocal.BossHippo.healthPoint = 285", output);
		Assert.Contains("HippoLocal.BossHippo.currentState = Die", output);
		Assert.Contains("currentLabel = Hit Land", output);
		Assert.Contains("host: print HippoLocal: no object", output);
	}

	[Fact]
	public void E7_BossBoarRoamsWhileNoPlayerIsNear()
	{
		string output = Host.Run(@"load session.txt
load boss_boar.txt
run 60
print BoarLocal.BossBoar.currentState
print BoarLocal
run 120
print BoarLocal");
		// its phase 1 sends it walking to spots picked at random, one after the other
		Assert.Contains("BoarLocal.BossBoar.currentState = Walk", output);
		Assert.Contains("BoarLocal: active=true pos=71.98,0,0", output);
		Assert.Contains("BoarLocal: active=true pos=83.08,0,0", output);
		// a spot picked past the depth limit is held at that limit, on its own side
		string deep = Host.Run(@"load session.txt
load boss_boar.txt
set Boar.BossBoar.depthMoveLimit 5
run 60
print BoarLocal.BossBoar._walkDestination");
		Assert.Contains("_walkDestination = 71.335,0,-5\n", deep);
	}

	[Fact]
	public void E8_ScorpionSpawnsChasesTakesTheSniperFleesCountsShotsAndBeamsTheNearingPlayer()
	{
		string output = Host.Run(@"load session.txt
load boss_scorpion.txt
run 1
print Scorpion.scorpionboss.isSpawned
run 150
print Scorpion.scorpionboss.isSpawned
print Scorpion.scorpionboss.currentState
print Scorpion
run 180
active SniperShot true
run 2
print Scorpion.scorpionboss.ishit
run 60
print Scorpion.scorpionboss.currentState
print Scorpion
active Shots true
run 2
print Scorpion.scorpionboss.shotshit
key down D
run 300
key up D
print Scorpion.scorpionboss.currentState
run 500
print Scorpion.scorpionboss.currentState");
		// spawned at 150, over 100 from the player: it chases; past the battleground's middle (100) the sniper's hit
		// (style 2) sets ishit and its recovery finds it left of the middle: it flees right; nine gun shots (style 3) count
		// nine; the player walks within reach (15-40): it jumps back, holds, fires its beam and leaves Action
		Assert.Contains("isSpawned = false", output);
		Assert.Contains("isSpawned = true", output);
		Assert.Contains("currentState = Chase\nScorpion: active=true pos=127.569,0,0", output);
		Assert.Contains("Scorpion.scorpionboss.ishit = true", output);
		Assert.Contains("currentState = Flee\nScorpion: active=true pos=103.402,0,0", output);
		Assert.Contains("Scorpion.scorpionboss.shotshit = 9", output);
		Assert.Matches(@"currentState = Action\n[\s\S]*END OF BEAMEXIT\n[\s\S]*currentState = Flee", output);
		Assert.DoesNotContain("Exception", output);
	}

	[Fact]
	public void E9_HyenaEventWalksPlayersInRunsTheIntroAdvancesWavesByHealthAndCompletesTheLevel()
	{
		string output = Host.Run(@"load session_pair.txt
load boss_hyena.txt
key down D
run 120
key up D
run 30
print Dusty(Clone)Local0
print Dusty(Clone)Local0.Player.rejectInput
print Dusty(Clone)Local1
run 30
print Hyena(Clone)/Animation.SwfexPlayer.currentLabel
print Hyena(Clone)
run 140
print Hyena(Clone)
run 250
print Hyena(Clone).EnemyLite.currentState
print Dusty(Clone)Local0.Player.rejectInput
print BossHP(Clone).BossHPGUI.healthPercent
print BossArena.BossFightBattleTrigger.enemyList
set Hyena(Clone).EnemyLite.healthPoint 120
run 320
print BossArena.BossFightBattleTrigger.enemyList
set Hyena(Clone).EnemyLite.healthPoint 60
run 60
print BlueHyena(Clone).EnemyLite.currentState
set Hyena(Clone).EnemyLite.healthPoint 0
run 10
print UI.ScreenManager.screenStack
print UI/InformationScreen/Sprite.tk2dSprite._spriteName");
		// player 0 walks into the event and stands frozen while player 1 is walked in past it; the hyena falls in and
		// teleports along; the fight starts (wave 0: a grunt) with the bar full and controls back. Health for two
		// players is 180: at 120 (67%) wave 1 comes 5 s later, at 60 (33%) the blue hyena joins, at none the level ends
		Assert.Contains("Dusty(Clone)Local0: active=true pos=9.6,0,0", output);
		Assert.Contains("Player.rejectInput = true", output);
		Assert.Contains("Dusty(Clone)Local1: active=true pos=11.2,0,0", output);
		Assert.Contains("currentLabel = TeleportFall\nHyena(Clone): active=true pos=34,9.9", output);
		Assert.Contains("Hyena(Clone): active=true pos=30,0,0", output);
		Assert.Contains("Hyena(Clone).EnemyLite.currentState = Idle", output);
		Assert.Contains("Player.rejectInput = false", output);
		Assert.Contains("BossHPGUI.healthPercent = 1", output);
		Assert.Contains("enemyList = [Hyena(Clone); BlueHyena(Clone); Grunt(Clone)]\n", output);
		Assert.Contains("enemyList = [Hyena(Clone); BlueHyena(Clone); Grunt(Clone); Grunt(Clone)]", output);
		Assert.Contains("BlueHyena(Clone).EnemyLite.currentState = Chase", output);
		Assert.Contains("screenStack = [InformationScreen]\nUI/InformationScreen/Sprite.tk2dSprite._spriteName = lvl complete", output);
	}

	[Fact]
	public void E10_BossFightRespawnsAKilledEnemyFiveSecondsLater()
	{
		string output = Host.Run(@"load session_pair.txt
load boss_hyena.txt
key down D
run 120
key up D
run 450
key down D
run 25
key up D
key press LeftArrow
run 20
key press LeftArrow
run 20
key press LeftArrow
run 20
key press LeftArrow
run 20
key press LeftArrow
run 20
print BossArena.BossFightBattleTrigger.enemyList
run 240
print BossArena.BossFightBattleTrigger.enemyList
run 80
print BossArena.BossFightBattleTrigger.enemyList
print Grunt(Clone)");
		// player 0 kills the wave-0 grunt (18); its spawner makes another 5 s after its death
		Assert.Contains("enemyList = [Hyena(Clone); BlueHyena(Clone)]\nBossArena.BossFightBattleTrigger.enemyList = [Hyena(Clone); BlueHyena(Clone)]\n", output);
		Assert.Contains("enemyList = [Hyena(Clone); BlueHyena(Clone); Grunt(Clone)]\nGrunt(Clone): active=true pos=3", output);
	}

	[Fact]
	public void E11_EnemyEventsMoveTheEnemyHandedToThemWhenItStarts()
	{
		string output = Host.Run(@"load session.txt
load boss_enemyevents.txt
run 30
print Wolf.EnemyLite.currentState
run 50
print Wolf
run 170
print Wolf
print Wolf.EnemyLite.currentState");
		// the wolf hands itself to the events as it starts (placeholder and acting enemy on a lone server): taken over,
		// 6 right, turned, back left past the marker, handed back
		Assert.Contains("Wolf.EnemyLite.currentState = Event", output);
		Assert.Contains("Wolf: active=true pos=28.38,0,0", output);
		Assert.Contains("Wolf: active=true pos=8.02,0,0", output);
		Assert.Contains("Wolf.EnemyLite.currentState = Idle", output);
	}
}
