using System;
using System.Linq;
using System.Threading.Tasks;
using Xunit;

// Projectiles, rides and supporters (L12-L14) through the session: the enemy shooters of prop_<kind>.txt fire at
// the player, the rides of prop_saw.txt and prop_beetle.txt, the supporters of prop_support.txt and the supporter
// lane of prop_sniper.txt. The runs of a test go side by side, each in its own host.
public class PropTests
{
	/// <summary>
	/// The outputs come back in script order, so o[i] is the output of the i-th script. .Result
	/// blocks until every host has finished.
	/// </summary>
	static string[] RunAll(params string[] scripts)
	{
		return Task.WhenAll(scripts.Select(s => Task.Run(() => Host.Run(s)))).Result;
	}

	/// <summary>
	/// Every prop scene loads on top of session.txt, so the player Dusty(Clone)Local0 is always
	/// there.
	/// </summary>
	static string Session(string scene, string steps)
	{
		return "load session.txt\nload prop_" + scene + ".txt\n" + steps;
	}

	/// <summary>
	/// The prefab list holds Shotgun and the given kind. The last print of this setup is the
	/// player's supporter, so each check on its output starts with "supporter =
	/// &lt;kind&gt;(Clone)".
	/// </summary>
	static string Supporter(string kind, string steps)
	{
		return "load session.txt\nload prop_support.txt\nset SupportManager.SupportManager.supporterPrefab [@Shotgun;@" + kind + "]\n" +
			"load enemy.txt\nset Grunt.EnemyLite.detectRange 1\nlayer Grunt/BodyBox 9\nwait 17\nkey press E\nrun 40\n" +
			"print Dusty(Clone)Local0.Player.supporter\n" + steps;
	}

	// each line in turn, and no exception on the way
	static void Has(string output, params string[] lines)
	{
		// The search resumes after the previous match. The lines must therefore appear in the
		// given order, and a line listed twice must be found twice.
		int at = 0;
		foreach (string line in lines)
		{
			int i = output.IndexOf(line, at, StringComparison.Ordinal);
			Assert.True(i >= 0, "missing '" + line + "' after:\n" + output.Substring(at));
			at = i + line.Length;
		}
		// This check covers the whole output, not only the part after the last match.
		Assert.DoesNotContain("Exception", output);
	}

	/// <summary>
	/// This is the host's text for a path with no object; the Vfx tests spell the same text out.
	/// </summary>
	static string Gone(string path)
	{
		return "no object in " + path;
	}

	[Fact]
	public void L12_EachProjectileFliesHitsThePlayerAndEnds()
	{
		// Dusty starts at 50 health in every scene. The bullet leaves 50 − 7 = 43, the shell 50 −
		// 9 = 41, and so on down to the chain's 3 (47).
		string[] o = RunAll(
			Session("shoot", "run 110\nprint Bullet(Clone)Local.Transform.position\nrun 40\nprint Dusty(Clone)Local0.Player.healthPoint\nprint Bullet(Clone)Local.Transform.position"),
			Session("shootup", "run 130\nprint Shell(Clone)Local.Transform.position\nrun 80\nprint Dusty(Clone)Local0.Player.healthPoint\nprint Shell(Clone)Local.Transform.position"),
			Session("arc", "run 150\nprint Bomb(Clone)Local.Transform.position\nrun 90\nprint Dusty(Clone)Local0.Player.healthPoint\nprint Boom(Clone).DamageCollider.damage\nprint Bomb(Clone)Local.Transform.position"),
			Session("throw", "run 130\nprint Grenade(Clone)Local.Transform.position\nrun 110\nprint Dusty(Clone)Local0.Player.healthPoint\nprint Grenade(Clone)Local.Transform.position"),
			Session("laser", "run 140\nprint Beam.Transform.localScale\nrun 90\nprint Dusty(Clone)Local0.Player.healthPoint\nprint Beam.Transform.localScale"),
			Session("shuriken", "run 120\nprint Star(Clone)Local.Transform.position\nrun 40\nprint Star(Clone)Local.Transform.position\nrun 30\nprint Star(Clone)Local.Transform.position\nprint Dusty(Clone)Local0.Player.healthPoint\nrun 40\nprint Star(Clone)Local.Transform.position"),
			Session("chain", "run 110\nprint Kunai(Clone)Local.Transform.position\nrun 40\nprint Kunai(Clone)Local.Transform.position\nrun 30\nprint Kunai(Clone)Local.Transform.position\nprint Dusty(Clone)Local0.Player.healthPoint\nrun 40\nprint Kunai(Clone)Local.Transform.position"),
			Session("chef", "run 80\nprint Blade(Clone)Local.Transform.position\nrun 40\nprint Gunner.EnemyLite.currentState\nprint Dusty(Clone)Local0.Player.healthPoint\nrun 60\nprint Blade(Clone)Local"));

		// ProjectileLite: flies from the gun, 7 damage, destroyed by its hit
		Has(o[0], "Bullet(Clone)Local.Transform.position = 10,2,0", "healthPoint = 43", Gone("Bullet(Clone)Local"));
		// ArtilleryProjectile: rises, drops on the player (no user set by the enemy), 9 damage
		Has(o[1], "Shell(Clone)Local.Transform.position = 12,9.6,0", "healthPoint = 41", Gone("Shell(Clone)Local"));
		// ArcProjectile: lobbed, explodes into Boom (6 damage) where it lies
		Has(o[2], "Bomb(Clone)Local.Transform.position = 6.485,4.455,0", "healthPoint = 44", "damage = 6", Gone("Bomb(Clone)Local"));
		// BombProjectile: tossed up onto the player, bursts into the Blastwave shockwave (8 damage)
		Has(o[3], "Grenade(Clone)Local.Transform.position = 8.48,4.245,0", "healthPoint = 42", Gone("Grenade(Clone)Local"));
		// LaserProjectile: the beam stretches 18 from the muzzle, 4 damage, tip and beam destroyed after the shot
		Has(o[4], "Beam.Transform.localScale = 18,1,1", "healthPoint = 46", Gone("Beam"));
		// Shuriken and ChainProjectile: out to distance 16, held, pulled back, 5 and 3 damage, destroyed at the end
		Has(o[5], "position = 9.333,2,0", "position = -4,2,0", "position = 8.8,2,0", "healthPoint = 45", Gone("Star(Clone)Local"));
		// The kunai flies the same path as the shuriken; only the damage differs.
		Has(o[6], "position = 9.333,2,0", "position = -4,2,0", "position = 8.8,2,0", "healthPoint = 47", Gone("Kunai(Clone)Local"));
		// the boar chef's blade on its chain: thrown, 4 damage, the chef back to Idle, the blade gone
		Has(o[7], "Blade(Clone)Local.Transform.position = 8.667,2,0", "currentState = Idle", "healthPoint = 46", Gone("Blade(Clone)Local"));
	}

	[Fact]
	public void L12_ProjectileWithHitsLeftFliesOnAndEndsAtItsLifeTime()
	{
		// With hits left, the first hit (the same 7 damage, 43) does not end the bullet. It flies
		// on past the player to x = −6.8 and is gone once lifeTime runs out.
		string output = Host.Run(Session("shoot", "set Bullet.ProjectileLite.hitLeft 2\nset Bullet.ProjectileLite.lifeTime 1.5\n" +
			"run 160\nprint Dusty(Clone)Local0.Player.healthPoint\nprint Bullet(Clone)Local.Transform.position\nrun 60\nprint Bullet(Clone)Local.Transform.position"));
		Has(output, "healthPoint = 43", "Bullet(Clone)Local.Transform.position = -6.8,2,0", Gone("Bullet(Clone)Local"));
	}

	[Fact]
	public void L13_PlayerRidesSteersAttacksAndLeavesTheRides()
	{
		// The Grunt health checks count down from 30: 30 − 6 = 24 on the saw, 30 − 3·3 = 21 after
		// the bursts, 30 − 12 = 18 after the cannon ball.
		const string Idle = "load enemy.txt\nset Grunt.EnemyLite.detectRange 1\nrun 60\n";
		// o[1] and o[2] load the same beetle scene. o[2] moves the Grunt to x = 20 and takes the
		// gunner seat instead.
		string[] o = RunAll(
			Session("saw", Idle + "print SawLocal.RideSaw.currentState\nkey press Space\nrun 40\nprint SawLocal.RideSaw.currentState\n" +
				"print SawLocal/Blade.Transform.localPosition\nkey down D\nrun 60\nkey up D\nprint SawLocal.Transform.position\n" +
				"print Grunt.EnemyLite.healthPoint\nkey down A\nrun 10\nprint SawLocal/Blade.Transform.localPosition\nrun 28\nkey up A\nrun 10\n" +
				"print SawLocal/Blade.Transform.localPosition\npos Grunt 10.5 0 0\nrun 60\nprint Grunt.EnemyLite.healthPoint\n" +
				"key press Space\nrun 30\nprint Dusty(Clone)Local0.Transform.parent\nprint SawLocal.RideSaw.currentState"),
			Session("beetle", Idle + "key press Space\nrun 40\nprint BeetleLocal.RideBeetle.currentState\nkey down D\nrun 20\nkey up D\n" +
				"print BeetleLocal.Transform.position\nkey down Left\nrun 60\nkey up Left\nprint Grunt.EnemyLite.healthPoint\nkey press Space\nrun 30\n" +
				"print Dusty(Clone)Local0.Transform.parent\nprint BeetleLocal.RideBeetle.currentState"),
			Session("beetle", Idle + "pos Grunt 20 0 0\nkey down A\nrun 20\nkey up A\nkey press Space\nrun 40\n" +
				"print BeetleLocal/Dusty(Clone)Local0.Transform.position\nkey down D\nrun 5\nkey up D\nrun 10\nprint Target.Transform.position\n" +
				"key press Left\nrun 60\nprint CannonBall(Clone)Local.Transform.position\nrun 100\nprint Grunt.EnemyLite.healthPoint"));

		// saw: waits, takes the rider, drives through the Grunt (a cut of 6), the blade swings over while turning and,
		// facing left, cuts the Grunt in front of it (6 twice)
		Has(o[0], "currentState = Waiting", "currentState = Idle", "localPosition = 2.5,1,0", "SawLocal.Transform.position = 13.032,0,0",
			"healthPoint = 24", "localPosition = 2,2,0", "localPosition = -2.5,1,0", "healthPoint = 6", "parent = null", "currentState = Waiting");
		// beetle pilot: drives, three machine gun bursts of 3, jumps off
		Has(o[1], "currentState = Idle", "BeetleLocal.Transform.position = 6.44,0,0", "healthPoint = 21", "parent = null", "currentState = Waiting");
		// beetle gunner seat: the target follows the detector's ray onto the Grunt, the cannon ball lands on it (12)
		Has(o[2], "Dusty(Clone)Local0.Transform.position = -4,2,0", "Target.Transform.position = 20,4.1,0",
			"CannonBall(Clone)Local.Transform.position = 11.592,9.912,0", "healthPoint = 18");
	}

	[Fact]
	public void L14_SupportersAttackAndLeaveAndTheSniperViewShoots()
	{
		// From 30, the artillery lob leaves 15, three machine gun hits of 2 leave 24, each shotgun
		// blast takes 4 (26, then 22), and one sniper shot leaves 25. The last script loads
		// prop_sniper.txt without session.txt and raises the Grunt to 100, so four shots of 10
		// leave 60.
		string[] o = RunAll(
			Supporter("Artillery", "print sniperBG.MeshRenderer.sharedMaterial\nkey press Left\nrun 200\nprint Grunt.EnemyLite.healthPoint\nprint Dusty(Clone)Local0.Player.supporter"),
			Supporter("MachineGun", "key down D\nrun 27\nkey up D\nkey down W\nrun 6\nkey up W\nkey down Left\nrun 120\nkey up Left\n" +
				"print Grunt.EnemyLite.healthPoint\nrun 60\nprint Dusty(Clone)Local0.Player.supporter"),
			Supporter("Shotgun", "key press Left\nrun 10\nprint Grunt.EnemyLite.healthPoint\nkey press Left\nrun 10\n" +
				"print Grunt.EnemyLite.healthPoint\nprint Dusty(Clone)Local0.Player.supporter"),
			Supporter("Sniper", "key down D\nrun 31\nkey up D\nkey down W\nrun 6\nkey up W\nrun 2\nkey down Left\nrun 60\nkey up Left\n" +
				"print Grunt.EnemyLite.healthPoint\nrun 60\nprint Dusty(Clone)Local0.Player.supporter"),
			@"load prop_sniper.txt
load enemy.txt
set Grunt.EnemyLite.detectRange 1
set Grunt.EnemyLite.healthPoint 100
run 60
print Dusty(Clone)Local0.Player.isSupporterLane
key press E
run 30
key down D
run 72
key up D
key down W
run 10
key up W
run 2
print SupportCamera/Reticle.Transform.position
print SupportCamera.SupporterView.isActivated
key press Left
run 20
key press Left
run 20
key press Left
run 20
key press Left
run 20
print Grunt.EnemyLite.healthPoint
run 60
print SupportCamera.SupporterView.isActivated
print SupportCamera/Reticle.Transform.localPosition
key down D
run 20
print Dusty(Clone)Local0.Player.currentState");

		// artillery: the SupporterEditor gave the sniper background the camera's stretch; one lob onto the Grunt (15), it leaves
		Has(o[0], "supporter = Artillery(Clone)", "sharedMaterial = SwfexMatEnd", "healthPoint = 15", "supporter = null");
		// machine gun: held fire with recoil, some of it hits (2 each), gone after lastingTime
		Has(o[1], "supporter = MachineGun(Clone)", "healthPoint = 24", "supporter = null");
		// shotgun: each blast hits (4), it leaves after numberofshots + 1
		Has(o[2], "supporter = Shotgun(Clone)", "healthPoint = 26", "healthPoint = 22", "supporter = null");
		// sniper supporter: the first of its three shots hits (5), it leaves after the last
		Has(o[3], "supporter = Sniper(Clone)", "healthPoint = 25", "supporter = null");
		// sniper view: the supporter-lane player's reticle moves by keys, four shots of 10, back to the lane and walking
		Has(o[4], "isSupporterLane = true", "Reticle.Transform.position = 60,10,460", "isActivated = true", "healthPoint = 60",
			"isActivated = false", "localPosition = 0,0,0", "currentState = Walk");
	}
}
