/*
 * Runs scenario tests of enemy behaviour: every test loads session.txt for the player, then an
 * enemy scene, and watches what each enemy's actions do. The player starts at 50 health and takes
 * the hits of one enemy after another, so each asserted health is the previous value minus the
 * next enemy's damage. States, SwfexPlayer animation labels, spawned clones and "no object in"
 * messages show which action ran and whether spawned objects removed themselves. Several tests
 * change action fields with set, such as chances, recharge times or enabled flags, to force one
 * branch or to keep another from interfering.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

// Enemies (EnemyLite) and their actions against the player the menus put in the level; each enemy is switched on in turn.
public class EnemyTests
{
	[Fact]
	public void E1_MeleeComboAndAkiraAttacksHitThenIdle()
	{
		string output = Host.Run(@"load session.txt
load enemy_melee.txt
active Brawler true
run 100
print Brawler.EnemyLite.currentState
print Dusty(Clone)Local0.Player.healthPoint
active Brawler false
active Akira true
run 180
print Akira.EnemyLite.currentState
print Akira/AnimatedSprite.SwfexPlayer.colorTransform
print Dusty(Clone)Local0.Player.healthPoint");
		// combo 2+3; then heavy counter 4, vanishing stab 3 (alpha 0.1), crouch attack 2
		Assert.Contains("Brawler.EnemyLite.currentState = Idle", output);
		// Worked through: 50 - (2 + 3) = 45 after the Brawler, then 45 - (4 + 3 + 2) = 36 after
		// Akira.
		Assert.Contains("Player.healthPoint = 45", output);
		Assert.Contains("Akira.EnemyLite.currentState = Idle", output);
		// An alpha of 0.1 in colorTransform is the faded look of the vanishing stab.
		Assert.Contains("colorTransform = 1,1,1,0.1", output);
		Assert.Contains("Player.healthPoint = 36", output);
	}

	[Fact]
	public void E1_BlocksHalveTheHitAndCounter()
	{
		string output = Host.Run(@"load session.txt
load enemy_melee.txt
active Guard true
run 75
print Guard/Animation.SwfexPlayer.currentLabel
key press LeftArrow
run 30
print Guard.EnemyLite.healthPoint
print Dusty(Clone)Local0.Player.healthPoint
run 30
print Guard.EnemyLite.currentState
active Guard false
active Boar true
run 150
print Boar.EnemyLite.currentState
print Dusty(Clone)Local0.Player.healthPoint
set Boar.ActionBoarBlock.CounterChance 0
run 300
set Boar.ActionBoarBlock.CounterChance 1
run 300
print Dusty(Clone)Local0.Player.healthPoint");
		// the punch (10) on the guard is halved and answered by the counter (6); the boar strikes from its guard (7)
		Assert.Contains("currentLabel = Block", output);
		// Half of the 10-point punch is 5, so the guard drops to 25, and the counter of 6 takes
		// the player from 50 to 44.
		Assert.Contains("Guard.EnemyLite.healthPoint = 25", output);
		Assert.Contains("Player.healthPoint = 44", output);
		Assert.Contains("Guard.EnemyLite.currentState = Idle", output);
		Assert.Contains("Boar.EnemyLite.currentState = Idle", output);
		// The boar's strike of 7 takes the player from 44 to 37.
		Assert.Contains("Player.healthPoint = 37", output);
		// a guard that ends with no counter goes round again: the boar keeps striking (7 twice)
		Assert.Contains("Player.healthPoint = 23", output);
	}

	[Fact]
	public void E1_JumpAttacksLandOnThePlayer()
	{
		string output = Host.Run(@"load session.txt
load enemy_jump.txt
active Jumper true
run 190
print Jumper.EnemyLite.currentState
print Dusty(Clone)Local0.Player.healthPoint
active Jumper false
active Kangaroo true
run 200
print Kangaroo.EnemyLite.currentState
print Dusty(Clone)Local0.Player.healthPoint
active Kangaroo false
active Beast true
run 220
print Beast.EnemyLite.currentState
print Dusty(Clone)Local0.Player.healthPoint
active Beast false
active Chameleon true
run 260
print Chameleon.EnemyLite.currentState
print Dusty(Clone)Local0.Player.healthPoint
active Chameleon false
active Bomber true
run 180
print Bomber.EnemyLite.currentState
print Rock(Clone)
run 10
print Rock(Clone)");
		// jump strike 5, kangaroo landing slam 5, pounce slam 6, chameleon dive 5 and burst, bomber's throw in the air
		Assert.Contains("Jumper.EnemyLite.currentState = Idle", output);
		// The running totals are 50 - 5 = 45, 45 - 5 = 40, 40 - 6 = 34 and 34 - 5 = 29.
		Assert.Contains("Player.healthPoint = 45", output);
		Assert.Contains("Kangaroo.EnemyLite.currentState = Idle", output);
		Assert.Contains("Player.healthPoint = 40", output);
		Assert.Contains("Beast.EnemyLite.currentState = Idle", output);
		Assert.Contains("Player.healthPoint = 34", output);
		// "Display explode" is logged by the chameleon's burst.
		Assert.Contains("Display explode", output);
		Assert.Contains("Chameleon.EnemyLite.currentState = Idle", output);
		Assert.Contains("Player.healthPoint = 29", output);
		Assert.Contains("throw de bomb", output);
		Assert.Contains("Bomber.EnemyLite.currentState = Idle", output);
		// The regex captures the rock's x from its first print and, through the negative
		// lookahead, requires the second print to show a different x, so the thrown rock must have
		// moved.
		Assert.Matches(@"Rock\(Clone\): active=true pos=(-?[\d.]+),.*\n(.*\n)*Rock\(Clone\): active=true pos=(?!\1,)", output);
	}

	[Fact]
	public void E1_JumpBacksAndJumpCounterChainTheirNextMove()
	{
		string output = Host.Run(@"load session.txt
load enemy_jump.txt
active Rat true
run 260
print Rat.EnemyLite.currentState
print Dusty(Clone)Local0.Player.healthPoint
active Rat false
active Hopper true
run 230
print Hopper.EnemyLite.currentState
print Dusty(Clone)Local0.Player.healthPoint
active Hopper false
active Tusker true
run 250
print Tusker.EnemyLite.currentState
print Dusty(Clone)Local0.Player.healthPoint");
		// rat: jump back, then the armadillo charge rams (4); hopper: jump back, then a shot (3); tusker: from its guard
		// a jump that stomps where it lands (6)
		Assert.Contains("Rat.EnemyLite.currentState = Idle", output);
		// The running totals are 50 - 4 = 46, 46 - 3 = 43 and 43 - 6 = 37.
		Assert.Contains("Player.healthPoint = 46", output);
		Assert.Contains("Hopper.EnemyLite.currentState = Idle", output);
		Assert.Contains("Player.healthPoint = 43", output);
		Assert.Contains("Tusker.EnemyLite.currentState = Idle", output);
		Assert.Contains("Player.healthPoint = 37", output);
	}

	[Fact]
	public void E1_ChargesRamThePlayer()
	{
		string output = Host.Run(@"load session.txt
load enemy_charge.txt
active Rhino true
run 120
print Rhino.EnemyLite.currentState
print Dusty(Clone)Local0.Player.healthPoint
active Rhino false
active Bull true
run 160
print Bull.EnemyLite.currentState
print Dusty(Clone)Local0.Player.healthPoint
active Bull false
active Roo true
run 170
print Roo.EnemyLite.currentState
print Dusty(Clone)Local0.Player.healthPoint");
		// Each charge costs the player 5, taking it to 45, then 40, then 35.
		Assert.Contains("Rhino.EnemyLite.currentState = Idle", output);
		Assert.Contains("Player.healthPoint = 45", output);
		Assert.Contains("Bull.EnemyLite.currentState = Idle", output);
		Assert.Contains("Player.healthPoint = 40", output);
		Assert.Contains("Roo.EnemyLite.currentState = Idle", output);
		Assert.Contains("Player.healthPoint = 35", output);
	}

	[Fact]
	public void E1_StompAndGroundHitSendWavesAlongTheGround()
	{
		string output = Host.Run(@"load session.txt
load enemy_misc.txt
active Stomper true
run 76
print Stomp(Clone)Local
run 24
print Stomper.EnemyLite.currentState
print Dusty(Clone)Local0.Player.healthPoint
active Stomper false
active Pounder true
run 76
print Wave(Clone)Local
run 14
print Pounder.EnemyLite.currentState
print Dusty(Clone)Local0.Player.healthPoint");
		// The stomp effect appears at 10,0,0 after 76 steps. The stomp and the pounder's wave each
		// take 5, giving 45 and then 40.
		Assert.Contains("Stomp(Clone)Local: active=true pos=10,0,0", output);
		Assert.Contains("Stomper.EnemyLite.currentState = Idle", output);
		Assert.Contains("Player.healthPoint = 45", output);
		Assert.Contains("Wave(Clone)Local: active=true", output);
		Assert.Contains("Pounder.EnemyLite.currentState = Idle", output);
		Assert.Contains("Player.healthPoint = 40", output);
	}

	[Fact]
	public void E1_TauntOnceThenFight()
	{
		string output = Host.Run(@"load session.txt
load enemy_misc.txt
active Taunter true
run 75
print Taunter/Animation.SwfexPlayer.currentLabel
run 225
print Taunter.EnemyLite.currentState
print Dusty(Clone)Local0.Player.healthPoint");
		// At 75 steps the Taunter is playing its Taunt label, and the fight that follows costs the
		// player 5.
		Assert.Contains("currentLabel = Taunt", output);
		Assert.Contains("Taunter.EnemyLite.currentState = Idle", output);
		Assert.Contains("Player.healthPoint = 45", output);
	}

	[Fact]
	public void E1_TeleportVanishesAndDropsOnThePlayer()
	{
		string output = Host.Run(@"load session.txt
load enemy_misc.txt
active Ninja true
run 90
print Ninja.EnemyLite.isInvincible
run 25
print Ninja
run 85
print Ninja.EnemyLite.currentState
print Ninja");
		// The Ninja is invincible while it is vanished. Twenty-five steps later it is above x 0
		// with a y from 1.x to 6.x, and it ends on the ground at 0,0,0 in Idle.
		Assert.Contains("Ninja.EnemyLite.isInvincible = true", output);
		Assert.Matches(@"Ninja: active=true pos=0,[1-6]\.\d+,0", output);
		Assert.Contains("Ninja.EnemyLite.currentState = Idle", output);
		Assert.Contains("Ninja: active=true pos=0,0,0", output);
	}

	[Fact]
	public void E1_MultiSlashHoldsAndCutsAPlayerInTheAir()
	{
		string output = Host.Run(@"load session.txt
load enemy_misc.txt
active Slasher true
run 60
pos Dusty(Clone)Local0 0 16 0
run 30
print Dusty(Clone)Local0.Player.disableMove
run 30
print Dusty(Clone)Local0.Player.disableMove
print Dusty(Clone)Local0.Player.healthPoint
run 60
print Slasher.EnemyLite.currentState");
		Assert.Contains("Play Multislash", output);
		Assert.Contains("Player.disableMove = true", output);
		Assert.Contains("Player.disableMove = false", output);
		Assert.Contains("Player.healthPoint = 46", output);
		// The Slasher ends in Land as it comes down after the attack.
		Assert.Contains("Slasher.EnemyLite.currentState = Land", output);
	}

	[Fact]
	public void E1_ActionRulesHealthWindowCooldownAndDepthRange()
	{
		// These settings open the melee action only once Grunt's health is down to half, give it a
		// fixed 3 s recharge, and keep Grunt from moving along z, so the player's depth decides
		// whether it is in reach.
		string output = Host.Run(@"load session.txt
load enemy.txt
set Grunt.ActionMelee.MaxHealthCondition 0.5
set Grunt.ActionMelee.RechargeTime 3
set Grunt.ActionMelee.RechargeTimeVariance 0
set Grunt.EnemyLite.ZaxisMovement false
run 150
print Dusty(Clone)Local0.Player.healthPoint
key press LeftArrow
run 30
key press LeftArrow
run 60
print Grunt.EnemyLite.healthPoint
print Dusty(Clone)Local0.Player.healthPoint
run 150
print Dusty(Clone)Local0.Player.healthPoint
run 60
print Dusty(Clone)Local0.Player.healthPoint
pos Dusty(Clone)Local0 0 0 5
run 300
print Dusty(Clone)Local0.Player.healthPoint
pos Dusty(Clone)Local0 0 0 0
run 60
print Dusty(Clone)Local0.Player.healthPoint");
		// no punch above half health; two hits (30 -> 10) open it; the next punch waits out its 3 s recharge;
		// a player 5 deep (rangeZ 4) is out of reach until it steps back
		string[] hp = Regex.Matches(output, @"Player.healthPoint = (\d+)").Cast<Match>().Select(m => m.Groups[1].Value).ToArray();
		Assert.Equal(new[] { "50", "45", "45", "40", "40", "35" }, hp);
		// The player's two punches of 10 take Grunt from 30 to 10, which opens the half-health
		// window.
		Assert.Contains("Grunt.EnemyLite.healthPoint = 10", output);
	}

	[Fact]
	public void E1_SpawnedEnemyIsHurtStunnedDiesAndTellsItsArena()
	{
		// enemy_arena.txt spawns Imp(Clone) with containment set to its arena. Its first attack
		// costs the player 5, and one punch leaves it at 20 and stunned.
		string output = Host.Run(@"load session.txt
load enemy_arena.txt
run 100
print Imp(Clone).EnemyLite.containment
print Dusty(Clone)Local0.Player.healthPoint
key press LeftArrow
run 20
print Imp(Clone).EnemyLite.healthPoint
print Imp(Clone).EnemyLite.currentState
run 40
key press LeftArrow
run 60
key press LeftArrow
run 20
print Imp(Clone).EnemyLite.currentState
run 200
print Imp(Clone)");
		Assert.Contains("Imp(Clone).EnemyLite.containment = Arena", output);
		Assert.Contains("Player.healthPoint = 45", output);
		Assert.Contains("Imp(Clone).EnemyLite.healthPoint = 20", output);
		Assert.Contains("Imp(Clone).EnemyLite.currentState = Stun", output);
		// "ENTER ENEMY DEAD" is logged as the imp dies, and 200 steps later the clone has been
		// removed.
		Assert.Contains("ENTER ENEMY DEAD", output);
		Assert.Contains("Imp(Clone).EnemyLite.currentState = Die", output);
		Assert.Contains("no object in Imp(Clone)", output);
	}

	[Fact]
	public void E2_PlainEnemyIsHurtDiesAndIsRemoved()
	{
		// Dummy runs as DummyLocal with a plain Enemy component. One punch leaves it at 10, the
		// second puts it in Die, and it is gone 200 steps later.
		string output = Host.Run(@"load session.txt
load enemy_kinds.txt
active Dummy true
run 30
key press LeftArrow
run 40
print DummyLocal.Enemy.healthPoint
print DummyLocal.Enemy.currentState
key press LeftArrow
run 40
print DummyLocal.Enemy.currentState
run 200
print DummyLocal");
		Assert.Contains("DummyLocal.Enemy.healthPoint = 10", output);
		Assert.Contains("DummyLocal.Enemy.currentState = Die", output);
		Assert.Contains("no object in DummyLocal", output);
	}

	[Fact]
	public void E3_FlyingEnemyShootsFromAboveAndBlowsUp()
	{
		string output = Host.Run(@"load session.txt
load enemy_kinds.txt
active Bat true
run 100
print Bat
print Dusty(Clone)Local0.Player.healthPoint
set Swatter.DamageCollider.damage 2
set Swatter.DamageCollider.stunDuration 0.5
active Swatter true
run 20
active Swatter false
print Bat.FlyingEnemy.currentState
run 60
print Bat.FlyingEnemy.currentState
set Swatter.DamageCollider.damage 50
active Swatter true
run 20
print Bat.FlyingEnemy.currentState
print Bat/Animation.SwfexPlayer.currentLabel
run 45
print Bat/Animation.SwfexPlayer.currentLabel
run 45
print Bat");
		// The bat hovers at y 10 above x 12, and its shot costs the player 3 (50 to 47).
		Assert.Contains("Bat: active=true pos=12,10,0", output);
		Assert.Contains("Player.healthPoint = 47", output);
		// a stunning hit (2) holds it for 0.5 s, then it gets up and can be hurt again
		Assert.Contains("Bat.FlyingEnemy.currentState = Stun\nBat.FlyingEnemy.currentState = Idle", output);
		Assert.Contains("Bat.FlyingEnemy.currentState = Die", output);
		// A dying bat plays ExplodeReady and then Explode before removing itself.
		Assert.Contains("currentLabel = ExplodeReady", output);
		Assert.Contains("currentLabel = Explode", output);
		Assert.Contains("no object in Bat", output);
	}

	[Fact]
	public void E3_HeavyEnemyStandsThroughAPunchAndFreezesOnIce()
	{
		string output = Host.Run(@"load session.txt
load enemy_kinds.txt
active Brute true
run 75
key press LeftArrow
run 10
print Brute.HeavyEnemy.healthPoint
print Brute.HeavyEnemy.currentState
run 10
active IceTrap true
run 10
print Brute.HeavyEnemy.healthPoint
print Brute.HeavyEnemy.isElementalHit
print Brute/FreezePoint/IceCube(Clone)
run 60
print Brute.HeavyEnemy.currentState
run 80
print Brute.HeavyEnemy.isElementalHit
print Brute/FreezePoint.Transform.childCount
run 20
active IceTrap2 true
run 110
print Brute.HeavyEnemy.isElementalHit
print Dusty(Clone)Local0.Player.healthPoint");
		// the punch (10) does not stop it; the ice hit (5) breaks its attack and freezes it for 2 s in an ice cube
		Assert.Contains("Brute.HeavyEnemy.healthPoint = 50", output);
		Assert.Contains("Brute.HeavyEnemy.currentState = Idle", output);
		Assert.Contains("Brute.HeavyEnemy.healthPoint = 45", output);
		Assert.Contains("Brute.HeavyEnemy.isElementalHit = true", output);
		Assert.Contains("Brute/FreezePoint/IceCube(Clone): active=true", output);
		Assert.Contains("Brute.HeavyEnemy.currentState = Damaged", output);
		// When the freeze ends, isElementalHit clears and FreezePoint has no children left.
		Assert.Contains("Brute.HeavyEnemy.isElementalHit = false\nBrute/FreezePoint.Transform.childCount = 0", output);
		// frozen again while it idles in the player's reach (ice block): it holds still and does not strike
		Assert.Contains("Brute.HeavyEnemy.isElementalHit = true\nDusty(Clone)Local0.Player.healthPoint = 50", output);
	}

	[Fact]
	public void E4_ShieldHolesBreakOnlyUnderSniperHits()
	{
		string output = Host.Run(@"load session.txt
load enemy_shield.txt
active ShieldHyena true
run 120
print ShieldHyena.EnemyLite.isInvincible
print ShieldHyena/Shield.ShieldScript.noOfShieldHole
print ShieldHyena/Shield/ShieldHole(Clone)
active PlainShot true
run 5
print ShieldHyena/Shield.ShieldScript.noOfShieldHole
active SniperShot true
run 5
print ShieldHyena/Shield.ShieldScript.noOfShieldHole
print ShieldHyena/Shield/Art.SwfexPlayer.currentLabel
print ShieldHyena.EnemyLite.healthPoint
print ShieldHyena.EnemyLite.currentState
print ShieldHyena/Shield/ShieldHole(Clone)");
		// up while the shuriken is out: invincible, three holes; a plain hit leaves them; sniper hits break the shield (20)
		Assert.Contains("ShieldHyena.EnemyLite.isInvincible = true", output);
		Assert.Contains("ShieldHyena/Shield/ShieldHole(Clone): active=true", output);
		// The regex requires three hole counts in order: 3 with the shield up, still 3 after
		// PlainShot, and 0 after SniperShot.
		Assert.Matches(@"noOfShieldHole = 3\n(.*\n)*.*noOfShieldHole = 3\n(.*\n)*.*noOfShieldHole = 0", output);
		// The shield's hole clones are removed when the shield breaks, alongside the ShieldBreak
		// label.
		Assert.Contains("no object in ShieldHyena/Shield/ShieldHole(Clone)", output);
		Assert.Contains("currentLabel = ShieldBreak", output);
		Assert.Contains("ShieldHyena.EnemyLite.healthPoint = 10", output);
		Assert.Contains("ShieldHyena.EnemyLite.currentState = Damaged", output);
	}

	[Fact]
	public void E5_CeilingOverThePlayerDropsStalactites()
	{
		string output = Host.Run(@"load session.txt
load enemy_hazards.txt
active Ceiling true
run 70
print Stalactite(Clone)
print Warning(Clone)
run 20
print Stalactite(Clone)/Animation.SwfexPlayer.currentLabel
run 150
print Dusty(Clone)Local0.Player.healthPoint
print Stalactite(Clone)");
		// two stalactites (5 each) fall where the warnings mark the ground and break there
		Assert.Contains("Stalactite(Clone): active=true pos=0.549,12,0.336", output);
		// The warning sits under the stalactite at the same x and z, at y 4 instead of 12.
		Assert.Contains("Warning(Clone): active=true pos=0.549,4,0.336", output);
		Assert.Contains("currentLabel = StalatitieDropEnter", output);
		// Two drops of 5 take the player from 50 to 40.
		Assert.Contains("Player.healthPoint = 40", output);
		Assert.Contains("no object in Stalactite(Clone)", output);
	}

	[Fact]
	public void E5_IceBlockHoldsItsFrozenPoseThenGoes()
	{
		string output = Host.Run(@"load session.txt
load enemy_kinds.txt
active Brute true
run 75
active IceTrap2 true
run 10
print Brute.HeavyEnemy.isElementalHit
print Brute/FreezePoint/IceBlock(Clone)
run 20
print IceBlock(Clone).SwfexPlayer.currentLabel
run 90
print IceBlock(Clone).SwfexPlayer.currentLabel
run 30
print Brute.HeavyEnemy.isElementalHit
print IceBlock(Clone)");
		Assert.Contains("Brute.HeavyEnemy.isElementalHit = true", output);
		Assert.Contains("Brute/FreezePoint/IceBlock(Clone): active=true", output);
		Assert.Contains("IceBlock(Clone).SwfexPlayer.currentLabel = Frozen", output);
		Assert.Contains("no object in IceBlock(Clone)", output);
		Assert.Contains("Brute.HeavyEnemy.isElementalHit = false", output);
	}

	[Fact]
	public void E1_InterruptedCrouchAttackRechargesAndComesBack()
	{
		string output = Host.Run(@"load session.txt
load enemy_melee.txt
set Akira.ActionHeavyCounter.enabled false
set Akira.ActionInvis.enabled false
active Akira true
run 60
key press LeftArrow
run 10
print Akira.EnemyLite.currentState
run 120
print Akira/AnimatedSprite.SwfexPlayer.currentLabel");
		// hit during its crouch attack, it crouch-attacks again once recharged
		Assert.Contains("Akira.EnemyLite.currentState = Damaged", output);
		Assert.Contains("Akira/AnimatedSprite.SwfexPlayer.currentLabel = CrouchAttack", output);
	}

	[Fact]
	public void E1_DelayedBeamJumpsBackHoldsThenFiresFromTheTail()
	{
		string output = Host.Run(@"load session.txt
load enemy_scorpion.txt
run 260
print Scorpion/Animation.SwfexPlayer.currentLabel
print BossHP(Clone).BossHPGUI.healthPercent
run 280
print Laser(Clone)Local
run 100
print Scorpion.scorpionboss.currentState
print Dusty(Clone)Local0.Player.healthPoint");
		// the scorpion boss jumps back, holds its beam 4.5 s, then sweeps a laser (15) from its tail and goes back to its AI
		Assert.Contains("Scorpion/Animation.SwfexPlayer.currentLabel = BeamHold", output);
		// healthPercent 1 shows the boss health bar still full, since nothing hits the scorpion
		// here.
		Assert.Contains("BossHP(Clone).BossHPGUI.healthPercent = 1", output);
		Assert.Contains("Laser(Clone)Local: active=true", output);
		// "END OF BEAMEXIT" is logged as the beam ends, before the boss returns to its AI.
		Assert.Contains("END OF BEAMEXIT", output);
		// The laser's 15 takes the player from 50 to 35.
		Assert.Contains("Player.healthPoint = 35", output);
	}
}
