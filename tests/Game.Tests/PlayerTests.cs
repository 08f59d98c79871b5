/*
 * Drives the player character through Host.Run scripts, mostly key presses and frame runs, and
 * checks the printed states, fields and positions. P is the path of player 0, so assertions can
 * build the expected "path.Component.field = value" lines from it. Presses builds a run of attack
 * taps. Some tests create props and hazards at run time with object, set and pos commands. Two
 * tests go through the menu scripts to choose the second character instead of the session's
 * default. As in the level tests, joined "\n" lines check that prints are adjacent and in order.
 */
using System.Text;
using Xunit;

// The player jobs P1-P10 from the keys, on a session made through the menus (session.txt: Dusty(Clone)Local0).
public class PlayerTests
{
	/// <summary>
	/// This is the object path of player 0 that session.txt creates.
	/// </summary>
	const string P = "Dusty(Clone)Local0";

	/// <summary>
	/// Each tap is a LeftArrow press followed by run 2, so Presses(9) adds 9 taps over 18 frames.
	/// </summary>
	static string Presses(int count)
	{
		StringBuilder s = new StringBuilder();
		for (int i = 0; i < count; i++) s.Append("key press LeftArrow\nrun 2\n");
		return s.ToString();
	}

	[Fact]
	public void P1_WalksJumpsDashesAndRollsFromTheKeys()
	{
		// After 30 frames for the session to settle, the script walks, jumps, double-taps D to
		// dash, holds LeftShift while walking to roll, and then taps D with 6 frames between taps.
		string output = Host.Run(@"load session.txt
run 30
key down D
run 20
print Dusty(Clone)Local0
print Dusty(Clone)Local0.Player.currentState
key up D
run 10
key press Space
run 5
print Dusty(Clone)Local0.Player.currentState
run 60
print Dusty(Clone)Local0.Player.currentState
key press D
run 2
key press D
run 2
print Dusty(Clone)Local0.Player.currentState
run 40
key down D
run 2
key down LeftShift
run 2
print Dusty(Clone)Local0.Player.currentState
print Dusty(Clone)Local0.Player.isInvincible
key up LeftShift
key up D
run 60
key down D
run 6
key up D
run 6
key down D
run 2
print Dusty(Clone)Local0.Player.currentState
run 40
print Dusty(Clone)Local0.Player.currentState
print Dusty(Clone)Local0.Player.isRunning
key press LeftArrow
run 3
print Dusty(Clone)Local0/MeleeBox.MeleeBox.currentMeleeAttack");
		// A 20-frame walk from rest ends at x 1.44.
		Assert.Contains(P + ": active=true pos=1.44,0,0", output);
		// The states after the walk, the jump, the landing, the double tap and the shift roll must
		// come out in this order.
		Assert.Contains("currentState = Walk\n" + P + ".Player.currentState = Jump\n" + P + ".Player.currentState = Idle\n"
			+ P + ".Player.currentState = Dash\n" + P + ".Player.currentState = Roll\n" + P + ".Player.isInvincible = true", output);
		// taps of 6 frames, 6 apart: the walk lasts till the motor stops, so the first tap is still remembered
		// and the dash held on runs, and a punch on the run is the run attack
		Assert.Contains(P + ".Player.isInvincible = true\n" + P + ".Player.currentState = Dash\n" + P + ".Player.currentState = Run\n"
			+ P + ".Player.isRunning = true\n" + P + "/MeleeBox.MeleeBox.currentMeleeAttack = Run_L1", output);
	}

	[Fact]
	public void P2_MeleeHitDamagesTheGruntAndFillsTheSpecialGauge()
	{
		// The Grunt's punch is set to 0 damage so it cannot interrupt the player. The Grunt is
		// placed 3 units away, within reach.
		string output = Host.Run(@"load session.txt
load enemy.txt
set Grunt/MeleeBox/Punch.MeleeAttackDatablock.damage 0
pos Grunt 3 0 0
run 30
key press LeftArrow
run 2
print Dusty(Clone)Local0.Player.currentState
run 40
print Grunt.EnemyLite.healthPoint
print Dusty(Clone)Local0.Player.specialAttackUnit
print Dusty(Clone)Local0.Player.currentState");
		// One punch takes the Grunt to 20 and fills the special gauge by 0.02. The player is then
		// back to Idle.
		Assert.Contains(".currentState = MeleeAttack\nGrunt.EnemyLite.healthPoint = 20\n" + P + ".Player.specialAttackUnit = 0.02\n"
			+ P + ".Player.currentState = Idle", output);
	}

	// A dive waits for the ground; hit on the way down (state Damaged, label DamageFreeze) it is dropped.
	[Fact]
	public void P2_AnAttackWaitingForTheGroundIsDroppedWhenHit()
	{
		// The Spike is parked at x 30 while the player jumps for 12 frames and dives with S and
		// DownArrow. It is then moved into the player's path to hit the dive in the air.
		string output = Host.Run(@"load session.txt
object Spike DamagingObject BoxCollider
set Spike.BoxCollider.isTrigger true
set Spike.BoxCollider.size 2,0.6,2
set Spike.DamagingObject.damagable [PlayerBodyBox]
set Spike.DamagingObject.damageData.damage 3
pos Spike 30 1.5 0
run 30
key down Space
run 12
key up Space
run 4
key down S
key press DownArrow
run 2
print Dusty(Clone)Local0.Player.currentState
pos Spike 0 1.5 0
run 30
print Dusty(Clone)Local0.Player.currentState
print Dusty(Clone)Local0/MeleeBox.MeleeBox.currentMeleeAttack
print Dusty(Clone)Local0/MeleeBox.BoxCollider.enabled");
		// The dive drops its attack: no melee attack is current and the melee box collider is off.
		Assert.Contains(".currentState = MeleeAttack\n" + P + ".Player.currentState = Damaged\n"
			+ P + "/MeleeBox.MeleeBox.currentMeleeAttack = null\n" + P + "/MeleeBox.BoxCollider.enabled = false", output);
	}

	// Back plus attack: within a combo the back attack takes the combo's next attacks, in the wait after an
	// attack it goes on with the combo, and on its own it keeps its own (none here).
	[Fact]
	public void P2_BackAttackInTheComboTheWaitAndOnItsOwn()
	{
		// Setting Ground_L1's recovery animation to MeleeAttack is the setup that both scripts
		// share.
		const string Combo = @"load session.txt
run 30
set Dusty(Clone)Local0/MeleeBox/Ground_L1.MeleeAttackDatablock.recoveryAnimation MeleeAttack
";
		// With minWaitTime 5, a back-plus-attack 16 frames after the first punch lands in the wait
		// after it.
		string wait = Host.Run(Combo + @"set Dusty(Clone)Local0/MeleeBox.MeleeBox.minWaitTime 5
key press LeftArrow
run 16
key down A
key press LeftArrow
run 2
print Dusty(Clone)Local0/MeleeBox.MeleeBox.currentMeleeAttack");
		Assert.DoesNotContain("Exception", wait);
		// In the wait, the back press carries on with the combo's second attack.
		Assert.Contains("currentMeleeAttack = Ground_L2\n", wait);
		// In this script the print follows a back-plus-attack made 16 frames after a lone punch,
		// which itself comes 60 frames after an earlier back press.
		string own = Host.Run(Combo + @"key press LeftArrow
run 9
key down A
key press LeftArrow
run 2
key up A
run 60
key press LeftArrow
run 16
key down D
key press LeftArrow
run 2
key up D
print Dusty(Clone)Local0/MeleeBox.MeleeBox.currentMeleeAttack
key press LeftArrow
run 14
print Dusty(Clone)Local0/MeleeBox.MeleeBox.currentMeleeAttack");
		// The first print must read Back_L1. A press 14 frames later finds no attack current,
		// because the back attack has no next attack.
		Assert.Contains("currentMeleeAttack = Back_L1\n" + P + "/MeleeBox.MeleeBox.currentMeleeAttack = null\n", own);
	}

	[Fact]
	public void P3_ElementKeysSwitchTheMeleeElement()
	{
		// The number keys switch the element, which the melee box reports.
		string output = Host.Run(@"load session.txt
run 30
print Dusty(Clone)Local0/MeleeBox.MeleeBox.element
key press Alpha3
run 2
print Dusty(Clone)Local0/MeleeBox.MeleeBox.element
print Dusty(Clone)Local0.Player.sdCharacter.lastElementUsed
key press Alpha2
run 2
print Dusty(Clone)Local0/MeleeBox.MeleeBox.element
print Dusty(Clone)Local0.Player.sdCharacter.elementUnlocked");
		// Ice is the starting element. Alpha3 gives Fire, and lastElementUsed reads 1 after it.
		// Alpha2 gives Lightning.
		Assert.Contains("element = Ice\n" + P + "/MeleeBox.MeleeBox.element = Fire\n" + P + ".Player.sdCharacter.lastElementUsed = 1\n"
			+ P + "/MeleeBox.MeleeBox.element = Lightning\n" + P + ".Player.sdCharacter.elementUnlocked = 7", output);
	}

	// Fox's own element is Wind: its skill level and experience go to the character's own element slot, and a
	// checkpoint saves them into the profile.
	[Fact]
	public void P3_FoxUnlocksWindAndACheckpointSavesItsLevel()
	{
		// The menu presses Return, Right, Return and Return pick the second character in the menu.
		// An unlock trigger with lightning, black hole and ice off, and a saving checkpoint at x
		// 7, are then built in front of the player.
		string output = Host.Run(@"load prefabs.txt
load menu.txt
level mylevel session_stage.txt
run 5
key press Return
wait 2
key press Right
run 2
key press Return
wait 2
key press Return
wait 2
object Unlock ElementUnlockTrigger BoxCollider NetworkView
set Unlock.BoxCollider.isTrigger true
set Unlock.BoxCollider.size 2,6,10
set Unlock.ElementUnlockTrigger.unlockLightning false
set Unlock.ElementUnlockTrigger.unlockBlackHole false
set Unlock.ElementUnlockTrigger.unlockIce false
set Unlock.ElementUnlockTrigger.elementSkillLevel 3
set Unlock.ElementUnlockTrigger.elementExperience 40
object Unlock/Sparkle SwfexPlayer SwfEffectAnimation
set Unlock/Sparkle.SwfexPlayer.swfexName Blank
set Unlock/Sparkle.SwfEffectAnimation.swfex @Unlock/Sparkle
object Unlock/Logo SwfexPlayer SwfEffectAnimation
set Unlock/Logo.SwfexPlayer.swfexName Blank
set Unlock/Logo.SwfEffectAnimation.swfex @Unlock/Logo
object Unlock/Notice tk2dSprite
set Unlock.ElementUnlockTrigger.sparkle @Unlock/Sparkle
set Unlock.ElementUnlockTrigger.logo @Unlock/Logo
set Unlock.ElementUnlockTrigger.noticeImage @Unlock/Notice
set Unlock.ElementUnlockTrigger.sparkleLabel Element_Obtain
set Unlock.ElementUnlockTrigger.logoLabel Element_Obtain
pos Unlock 2.5 0 0
object Save CheckPointTrigger BoxCollider
set Save.BoxCollider.isTrigger true
set Save.BoxCollider.size 2,6,10
set Save.CheckPointTrigger.saveData true
pos Save 7 0 0
run 2
key down D
run 20
key up D
run 240
print Network.PlayerManager.playerDataList[0].charID
print Dusty(Clone)Local0/MeleeBox.MeleeBox.element
print Dusty(Clone)Local0.Player.rejectInput
print Dusty(Clone)Local0.Player.sdCharacter.elementLevel
print Dusty(Clone)Local0.Player.sdCharacter.elementExp
key down D
run 40
key up D
run 10
print Network.GameSaveManager.profileList[0].character[1].elementLevel");
		// The character id is 1, the melee element is Wind, and the fourth slot holds level 2 and
		// experience 40. The profile copy of that character saved by the checkpoint holds the same
		// levels.
		Assert.Contains("charID = 1\n" + P + "/MeleeBox.MeleeBox.element = Wind\n" + P + ".Player.rejectInput = false\n"
			+ P + ".Player.sdCharacter.elementLevel = [1; 1; 1; 2]\n" + P + ".Player.sdCharacter.elementExp = [1; 1; 1; 40]\n"
			+ "Network.GameSaveManager.profileList[0].character[1].elementLevel = [1; 1; 1; 2]", output);
	}

	// The second hit of the combo carries the element finisher: ice hits once more, fire sends a fireball that
	// comes back to the player when its effects end, so the next finisher runs again. The black hole (the unlock
	// trigger leaves Blackhole set when Ice is not unlocked after it) opens at the player's x + 3 and draws the enemy
	// it touches to its x (a body with a Rigidbody, as DrawToPlayer asks), then comes back.
	[Fact]
	public void P4_IceHitsTwiceAndTheFireballReturnsForTheNextFinisher()
	{
		// Two presses 4 frames apart make the combo's second hit, which carries the finisher. Each
		// element is set with its key before its pair of presses. For the black hole, elements.txt
		// is loaded with ice off and the Grunt's body box is given a kinematic Rigidbody.
		string output = Host.Run(@"load session.txt
load enemy.txt
set Grunt/MeleeBox/Punch.MeleeAttackDatablock.damage 0
set Grunt.EnemyLite.healthPoint 100
pos Grunt 3 0 0
run 30
key press LeftArrow
run 4
key press LeftArrow
run 40
print Grunt.EnemyLite.healthPoint
key press Alpha3
run 2
key press LeftArrow
run 4
key press LeftArrow
run 24
print FireBall
run 60
print Dusty(Clone)Local0/Finisher/FireBall
print Grunt.EnemyLite.healthPoint
key press Alpha1
run 2
key press LeftArrow
run 4
key press LeftArrow
run 40
print Grunt.EnemyLite.healthPoint
load elements.txt
set Unlock.ElementUnlockTrigger.unlockIce false
pos Unlock 0 0 0
add Grunt/BodyBox Rigidbody
set Grunt/BodyBox.Rigidbody.isKinematic true
set Grunt.EnemyLite.healthPoint 100
wait 3
key press LeftArrow
run 4
key press LeftArrow
run 30
print BlackHole
print Dusty(Clone)Local0/Finisher.PlayerElementFinalAttack.currentEffectPlaying
run 60
print Grunt
print Dusty(Clone)Local0/Finisher/BlackHole");
		// The ice pair takes the Grunt from 100 to 70. A FireBall is out in the scene 24 frames
		// after the fire pair.
		Assert.Contains("Grunt.EnemyLite.healthPoint = 70\nFireBall: active=true", output);
		// Sixty frames later the fireball is back under the player's Finisher, inactive at 3,2,0.
		Assert.Contains(P + "/Finisher/FireBall: active=false pos=3,2,0", output);
		// The fire pair takes the Grunt to 35, and the next pair to 5.
		Assert.Contains("Grunt.EnemyLite.healthPoint = 35\nGrunt.EnemyLite.healthPoint = 5", output);
		// The black hole opens at 3,2,0, three units ahead of the player.
		Assert.Contains("BlackHole: active=true pos=3,2,0", output);
		Assert.Contains(".currentEffectPlaying = [BlackHole_lvl2; ; ]", output);
		// The Grunt has been drawn to x 3.002, close to the black hole's x.
		Assert.Contains("Grunt: active=true pos=3.002,0,0", output);
		Assert.Contains(P + "/Finisher/BlackHole: active=false pos=3,2,0", output);
	}

	[Fact]
	public void P5_TheLastPlayerDownIsGameOver()
	{
		// A Grunt with a punch of 20, 4 units away, is given 330 frames to kill the only player.
		string output = Host.Run(@"load session.txt
load enemy.txt
set Grunt/MeleeBox/Punch.MeleeAttackDatablock.damage 20
pos Grunt 4 0 0
run 330
print Dusty(Clone)Local0.Player.currentState
print Dusty(Clone)Local0.Player.isDead
print UI.ScreenManager.screenStack
key down D
run 20
print Dusty(Clone)Local0");
		Assert.Contains("Game Over!!", output);
		// After game over the information screen is up, and holding D leaves the dead player at
		// the origin.
		Assert.Contains(".currentState = Die\n" + P + ".Player.isDead = true\nUI.ScreenManager.screenStack = [InformationScreen]\n"
			+ P + ": active=true pos=0,0,0", output);
	}

	// Player 1 (pad) goes down; player 0 walks away and back onto the body and presses attack ten times: player 1
	// gets 60% of player 0's health, and it is no game over while one stands.
	[Fact]
	public void P5_AnAllyRevivesTheDeadWithTenPresses()
	{
		// A Grunt with a punch of 60 at x -6 kills player 1 within 30 frames. It is then turned
		// off. Player 0 walks right for 20 frames and left for 45 to stand on the body.
		string output = Host.Run(@"load session_pair.txt
load enemy.txt
set Grunt/MeleeBox/Punch.MeleeAttackDatablock.damage 60
pos Grunt -6 0 0
run 30
print Dusty(Clone)Local1.Player.currentState
active Grunt false
key down D
run 20
key up D
run 10
key down A
run 45
key up A
run 5
" + Presses(9) + @"print Dusty(Clone)Local1.Player.currentState
" + Presses(1) + @"run 30
print Dusty(Clone)Local1.Player.currentState
print Dusty(Clone)Local1.Player.healthPoint
print Dusty(Clone)Local0.Player.healthPoint
print UI.ScreenManager.screenStack
button 1 BUTTON_O down
run 3
print Dusty(Clone)Local1.Player.currentState");
		// The test fails if game over was logged, even briefly.
		Assert.DoesNotContain("Game Over", output);
		// Player 1 is still dead after nine presses and Idle after the tenth. Both players then
		// read 30 health, no screen is up, and BUTTON_O on pad 1 makes the revived player jump.
		Assert.Contains("Local1.Player.currentState = Die\nDusty(Clone)Local1.Player.currentState = Die\nDusty(Clone)Local1.Player.currentState = Idle\n"
			+ "Dusty(Clone)Local1.Player.healthPoint = 30\n" + P + ".Player.healthPoint = 30\nUI.ScreenManager.screenStack = []\n"
			+ "Dusty(Clone)Local1.Player.currentState = Jump", output);
	}

	[Fact]
	public void P6_APotionHealsThePlayerWhoPicksItUp()
	{
		// Health is set to 20 before the pickup, so a pickup value of 20 should give 40.
		string output = Host.Run(@"load session.txt
object Potion ConsumableItem BoxCollider MeshRenderer
tag Potion Consumable
set Potion.ConsumableItem.type Health
set Potion.ConsumableItem.pickUpValue 20
set Potion.ConsumableItem.image @Potion
set Potion.BoxCollider.isTrigger true
pos Potion 2.5 1 0
run 2
set Dusty(Clone)Local0.Player.healthPoint 20
key down D
run 20
key up D
run 5
key press LeftArrow
run 5
print Dusty(Clone)Local0.Player.healthPoint
print Dusty(Clone)Local0/Animation.SwfexPlayer.currentLabel
print Dusty(Clone)Local0.Player.consumableItem");
		// The pickup plays the PickUp label and clears the held consumable.
		Assert.Contains(".healthPoint = 40\n" + P + "/Animation.SwfexPlayer.currentLabel = PickUp\n" + P + ".Player.consumableItem = null\n", output);
	}

	// A special orb fills the gauge; Attack3 (Up arrow) starts Dusty's team special, which hits the Grunt and
	// gives the player back its default state. The fox's special (Right on the character select) throws its darts,
	// which hit the Grunt, and ends as well.
	[Fact]
	public void P7_Attack3StartsTheTeamSpecialThenTheDefaultState()
	{
		// The Orb sits where the player stands and gives a special gauge of 1 when LeftArrow picks
		// it up. The Grunt at x 10 is left for the special to reach.
		string output = Host.Run(@"load session.txt
load enemy.txt
set Grunt/MeleeBox/Punch.MeleeAttackDatablock.damage 0
pos Grunt 10 0 0
object Orb ConsumableItem BoxCollider MeshRenderer
tag Orb Consumable
set Orb.ConsumableItem.type SpecialAttack
set Orb.ConsumableItem.pickUpValue 1
set Orb.ConsumableItem.image @Orb
set Orb.BoxCollider.isTrigger true
pos Orb 0 1 0
run 30
key press LeftArrow
run 5
print Dusty(Clone)Local0.Player.specialAttackUnit
key press UpArrow
run 2
print Dusty(Clone)Local0.Player.currentState
run 300
print Grunt.EnemyLite.healthPoint
print Dusty(Clone)Local0.Player.currentState
print Dusty(Clone)Local0.Player.specialAttackUnit
key down D
run 20
print Dusty(Clone)Local0.Player.currentState");
		Assert.Contains(".specialAttackUnit = 1\n" + P + ".Player.currentState = SpecialAttack\n", output);
		Assert.Contains("executing special attack: 1", output);
		// After the special the Grunt has 10 health, the gauge is back to 0, and D walks again.
		Assert.Contains("Grunt.EnemyLite.healthPoint = 10\n" + P + ".Player.currentState = Idle\n" + P + ".Player.specialAttackUnit = 0\n"
			+ P + ".Player.currentState = Walk", output);
		// The second run picks the second character through the menus and sets its gauge to 1
		// directly before UpArrow.
		output = Host.Run(@"load prefabs.txt
load menu.txt
level mylevel session_stage.txt
run 5
key press Return
wait 2
key press Right
run 2
key press Return
wait 2
key press Return
wait 2
load enemy.txt
set Grunt/MeleeBox/Punch.MeleeAttackDatablock.damage 0
run 30
set Dusty(Clone)Local0.Player.specialAttackUnit 1
key press UpArrow
run 70
print FoxDart(Clone)
print Grunt.EnemyLite.healthPoint
run 200
print Dusty(Clone)Local0.Player.currentState");
		Assert.DoesNotContain("Exception", output);
		// The fox's special is number 2, and its darts are in the scene 70 frames after UpArrow.
		Assert.Contains("executing special attack: 2\nFoxDart(Clone): active=true", output);
		// The darts take the Grunt to 15, and the player is Idle 200 frames later.
		Assert.Contains("Grunt.EnemyLite.healthPoint = 15\n" + P + ".Player.currentState = Idle\n", output);
	}

	[Fact]
	public void P9_AWeaponIsPickedUpShotAndThrown()
	{
		// The Gun is built at run time with a kinematic Rigidbody and a trigger collider and
		// placed just ahead of the player. LeftArrow picks it up and then fires it, and DownArrow
		// throws it.
		string output = Host.Run(@"load session.txt
load enemy.txt
set Grunt/MeleeBox/Punch.MeleeAttackDatablock.damage 0
set Grunt.EnemyLite.detectRange 1
pos Grunt 10 0 0
object Gun Weapon NetworkView NetworkInterpolatedTransform Rigidbody BoxCollider
set Gun.Weapon.weaponName Gun
set Gun.Weapon.range 20
set Gun.Weapon.damage 5
set Gun.Weapon.firstDelay 0.1
set Gun.Rigidbody.isKinematic true
set Gun.BoxCollider.isTrigger true
object Gun/Image MeshRenderer
set Gun.Weapon.image @Gun/Image
pos Gun 1.2 1 0
run 5
key down D
run 5
key up D
run 5
key press LeftArrow
run 3
print Dusty(Clone)Local0.Player.weaponEquipped
print Dusty(Clone)Local0/GunLocal
key press LeftArrow
run 50
print Grunt.EnemyLite.healthPoint
print Dusty(Clone)Local0.Player.currentState
key press DownArrow
run 30
print Dusty(Clone)Local0.Player.weaponEquipped
print GunLocal/Image");
		// The player holds a local copy named GunLocal, active as a child of the player.
		Assert.Contains(".weaponEquipped = GunLocal\n" + P + "/GunLocal: active=true", output);
		// One shot of 5 damage takes the Grunt to 25, and the player returns to Idle.
		Assert.Contains("Grunt.EnemyLite.healthPoint = 25\n" + P + ".Player.currentState = Idle\n", output);
		// After the throw nothing is equipped, and the thrown gun's image is active in the scene.
		Assert.Contains(P + ".Player.weaponEquipped = null\nGunLocal/Image: active=true", output);
	}

	// A fake shadow under a detector, a damaging spike, a crate showing its damage frame, a suction pulling.
	[Fact]
	public void P9_HazardsAndPropsActOnThePlayer()
	{
		// Spot points straight down from y 8, with layerMask 1, to place Shade. Pit deals 7, and
		// Crate has 15 health and two texture frames. Vortex/Range covers the player's path to the
		// Vortex.
		string output = Host.Run(@"load session.txt
object Spot FakeShadowDetector
object Shade MeshRenderer
set Spot.Transform.eulerAngles 90,0,0
set Spot.FakeShadowDetector.dist 50
set Spot.FakeShadowDetector.layerMask 1
set Spot.FakeShadowDetector.shadowObject @Shade
pos Spot -3 8 0
object Pit DamagingObject BoxCollider
set Pit.BoxCollider.isTrigger true
set Pit.DamagingObject.damagable [PlayerBodyBox]
set Pit.DamagingObject.damageData.damage 7
pos Pit 1.8 1 0
object Crate AttackableObject BoxCollider NetworkView Rigidbody MeshRenderer
tag Crate Attackable
set Crate.AttackableObject.maxHealthPoint 15
set Crate.AttackableObject.image @Crate
set Crate.AttackableObject.frames[0].tiling 1,1
set Crate.AttackableObject.frames[1].tiling 1,1
set Crate.AttackableObject.frames[1].offset 0.5,0
set Crate.Rigidbody.isKinematic true
pos Crate 3.5 1 0
object Vortex Suction
set Vortex.Suction.strength 5
set Vortex.Suction.range 3
pos Vortex 8 1 0
object Vortex/Range SuctionRange BoxCollider
set Vortex/Range.BoxCollider.isTrigger true
set Vortex/Range.BoxCollider.size 12,6,10
set Vortex/Range.SuctionRange.attackableTypes [PlayerBodyBox]
run 2
print Shade
print Shade.MeshRenderer.material.color
key down D
run 12
key up D
run 30
print Dusty(Clone)Local0.Player.healthPoint
key press LeftArrow
run 30
print Crate.AttackableObject.healthPoint
print Crate.MeshRenderer.material.mainTextureOffset
print Dusty(Clone)Local0.CharacterMotor.externalForce
key down D
run 30
key up D
run 10
print Dusty(Clone)Local0.CharacterMotor.externalForce");
		// The shadow is placed on the ground 0.05 up, under the detector's x.
		Assert.Contains("Shade: active=true pos=-3,0.05,0", output);
		// Pit's 7 damage leaves 43. One punch takes the crate from 15 to 5 and shows frame 1's
		// 0.5,0 offset. The suction force stays zero until the player enters the range, then reads
		// 5,5,0.
		Assert.Contains("Shade.MeshRenderer.material.color = 0,0,0,0.205\n" + P + ".Player.healthPoint = 43\nCrate.AttackableObject.healthPoint = 5\n"
			+ "Crate.MeshRenderer.material.mainTextureOffset = 0.5,0\n" + P + ".CharacterMotor.externalForce = 0,0,0\n"
			+ "collide: PlayerBodyBox\n" + P + ".CharacterMotor.externalForce = 5,5,0", output);
		// a shot that hits once and explodes: the player it strikes takes its hit once, the Grunt beside the blast's damage
		// (the Grunt is moved by its x alone)
		string shot = Host.Run(@"load session.txt
load enemy.txt
set Grunt.Transform.position.x 2
run 30
object Boom ParticleSystem
object Shot DamagingObject BoxCollider
set Shot.BoxCollider.isTrigger true
set Shot.DamagingObject.damagable [PlayerBodyBox;EnemyBodyBox]
set Shot.DamagingObject.damageData.damage 3
set Shot.DamagingObject.hitOnceOnly true
set Shot.DamagingObject.explosion @Boom
set Shot.DamagingObject.explosionRadius 3
set Shot.DamagingObject.explosionDamage 2
pos Shot -0.5 2 0
run 3
print Dusty(Clone)Local0.Player.healthPoint
print Grunt.EnemyLite.healthPoint");
		// The shot hits player 0 once and leaves it at 42, while the Grunt loses only the blast's
		// 2, to 28.
		Assert.Contains(".Player.healthPoint = 42\nGrunt.EnemyLite.healthPoint = 28\n", shot);
	}

	// The animation controller flips the actor for a back attack, plays Dash then DashExit then the default Idle,
	// tints a light hit and clears it; the body box takes its in-air and ground shapes.
	[Fact]
	public void P10_AnimationSequencesFlipTintAndBodyBoxShapes()
	{
		// Pit is moved onto the player for single frames and then to y -50 to end each touch. The
		// 60 frames between the touches let the second hit be tinted. The Grunt at x -3 stands
		// behind the player for the back attack.
		string output = Host.Run(@"load session.txt
object Pit DamagingObject BoxCollider
set Pit.BoxCollider.isTrigger true
set Pit.DamagingObject.damagable [PlayerBodyBox]
run 30
pos Pit 0 1 0
run 1
pos Pit 0 -50 0
run 60
pos Pit 0 1 0
run 2
print Dusty(Clone)Local0/Animation.SwfexPlayer.colorAdditive
run 15
print Dusty(Clone)Local0/Animation.SwfexPlayer.colorAdditive
pos Pit 0 -50 0
load enemy.txt
set Grunt/MeleeBox/Punch.MeleeAttackDatablock.damage 0
pos Grunt -3 0 0
run 30
key press LeftArrow
run 2
key down A
run 1
key press LeftArrow
run 1
key up A
print Dusty(Clone)Local0.Player.isFlipped
run 12
print Dusty(Clone)Local0.Player.isFlipped
run 20
print Grunt.EnemyLite.healthPoint
active Grunt false
key press A
run 2
key press A
run 8
print Dusty(Clone)Local0/Animation.SwfexPlayer.currentLabel
run 8
print Dusty(Clone)Local0/Animation.SwfexPlayer.currentLabel
run 20
print Dusty(Clone)Local0/Animation.SwfexPlayer.currentLabel
key press Space
run 3
print Dusty(Clone)Local0/BodyBox.BoxCollider.size
run 60
print Dusty(Clone)Local0/BodyBox.BoxCollider.size");
		// The light hit tints red by taking 0.3 from green and blue. The tint is cleared 15 frames
		// later.
		Assert.Contains("colorAdditive = 0,-0.3,-0.3,0\n" + P + "/Animation.SwfexPlayer.colorAdditive = 0,0,0,0\n", output);
		// The back press flips the player 12 frames after it, and the punch takes the Grunt to 20.
		// The A double tap plays Dash, DashExit and Idle. The body box is 3 high in the air and 4
		// high on the ground.
		Assert.Contains(P + ".Player.isFlipped = false\n" + P + ".Player.isFlipped = true\nGrunt.EnemyLite.healthPoint = 20\n"
			+ P + "/Animation.SwfexPlayer.currentLabel = Dash\n" + P + "/Animation.SwfexPlayer.currentLabel = DashExit\n"
			+ P + "/Animation.SwfexPlayer.currentLabel = Idle\n" + P + "/BodyBox.BoxCollider.size = 2,3,2\n"
			+ P + "/BodyBox.BoxCollider.size = 2,4,2", output);
	}
}
