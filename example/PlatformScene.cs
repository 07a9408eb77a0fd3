// The platformer levels PL01 to PL05: one layout, its parts spread along x so that no two
// triggers overlap. The player does not walk by itself: `put` moves it.
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes {

	static Animator Animated(GameObject g) => g.AddComponent<Animator>();

	/// <summary>
	/// Register gives PL01 to PL05 this one builder, so all five levels are identical.
	/// </summary>
	static void Platform() {
		// The camera stands at z -10 and follows the player through PlatformCameraLerp, whose
		// target is set further down once the player exists.
		GameObject cam = Obj("MainCamera", V(0, 1, -10), tag: "MainCamera");
		cam.AddComponent<Camera>();
		PlatformCameraLerp follow = cam.AddComponent<PlatformCameraLerp>();

		PlatformGameManager pgm = Obj("PlatformGameManager").AddComponent<PlatformGameManager>();
		// All of the manager's panels start inactive. The save-me bar is a child of its panel, so
		// it appears only with it.
		pgm.pauseThing = Panel("PausePanel");
		pgm.gameOverThing = Panel("GameOverPanel");
		pgm.levelCompleteThing = Panel("LevelCompletePanel");
		pgm.tutorial = Panel("Tutorial");
		pgm.saveMeThing = Panel("SaveMePanel");
		pgm.saveMeImage = Image("SaveMeBar", pgm.saveMeThing.transform);
		pgm.timeText = Text("Timer");

		// The player starts at x 0, 3 units nearer the camera in z. 2D colliders work in the x–y
		// plane, so only x and y matter for its triggers.
		GameObject player = Obj("Player", V(0, 0, -3), tag: "Player");
		PlatformPlayerController ppc = player.AddComponent<PlatformPlayerController>();
		Animated(player);
		player.AddComponent<Rigidbody2D>();
		player.AddComponent<AudioSource>();
		// A 0.6 by 1.8 box is raised by half its height, so its bottom edge lies on the player's
		// origin: 0.9 - 0.9 = 0.
		ppc.box = Box2D(player, 0.6f, 1.8f, 0, 0.9f);
		// The gun starts inactive, and the muzzle sprite under it is also disabled.
		ppc.gun = Obj("PlayerGun", V(0.3f, 1), player.transform, active: false);
		ppc.muzzle = Obj("PlayerMuzzle", V(0.6f, 1), ppc.gun.transform).AddComponent<SpriteRenderer>();
		ppc.muzzle.enabled = false;
		follow.target = player.transform;

		// The gun pickup is a trigger 3 units ahead of the player's start. Its 1 by 1 box is
		// raised 0.5 so it rests on y 0.
		Box2D(Obj("GunPickup", V(3, 0)), 1, 1, 0, 0.5f, true).gameObject.AddComponent<PlatformGun>();

		// The enemy at x 14 is turned 270 degrees about y, so it faces -x, back toward the
		// player's start.
		GameObject enemy = Obj("Enemy", V(14, 0), tag: "Enemy");
		enemy.transform.eulerAngles = V(0, 270);
		PlatformEnemy pe = enemy.AddComponent<PlatformEnemy>();
		pe.muzzle = Obj("EnemyMuzzle", V(-0.6f, 1), enemy.transform).AddComponent<SpriteRenderer>();
		pe.muzzle.enabled = false;
		Animated(enemy);
		enemy.AddComponent<AudioSource>();
		// The enemy has two boxes: a solid body shaped like the player's, and a 3 by 2 trigger
		// offset 3.5 toward local -x that spans -5 to -2 in front of it.
		Box2D(enemy, 0.6f, 1.8f, 0, 0.9f);
		Box2D(enemy, 3, 2, -3.5f, 1, true);

		Box2D(Obj("SpawnerCheckpoint", V(20, 0)), 1, 2, 0, 1, true).gameObject.AddComponent<PlatformSpawnerCheckpoint>();

		// The door at x 28 starts locked. Its key lies 4 units before it, at x 24, and holds a
		// reference to the door.
		GameObject doorFrame = Obj("LockedDoor", V(28, 0));
		AutomaticDoor door = doorFrame.AddComponent<AutomaticDoor>();
		door.isLocked = true;
		Obj("Door", parent: doorFrame.transform).transform.localEulerAngles = V(0, 90);
		door.lockSign = Obj("LockSign", V(0, 2.5f), doorFrame.transform).AddComponent<SpriteRenderer>();
		// A 2-high vertical edge at the door's x is the solid part. The 4-wide trigger around it
		// reaches 2 units to either side.
		doorFrame.AddComponent<EdgeCollider2D>().points = new[] { new Vector2(0, 0), new Vector2(0, 2) };
		Box2D(doorFrame, 4, 2, 0, 1, true);
		PlatformKey key = Obj("Key", V(24, 0)).AddComponent<PlatformKey>();
		key.door = door;
		Box2D(key.gameObject, 1, 1, 0, 0.5f, true);

		// Two elevators stand at the same x, 8 units apart in height, and each refers to the
		// other, which links them both ways.
		PlatformElevator down = Elevator("ElevatorDown", V(34, 0)), up = Elevator("ElevatorUp", V(34, 8));
		down.other = up;
		up.other = down;

		GameObject slope = Obj("Slope", V(49, 2));
		slope.AddComponent<PlatformSlope>();
		Animated(slope);
		Transform start = Obj("Start", V(-3, 2), slope.transform).transform;
		// Start is at (-3, 2) and End at (3, -2) in the slope's frame, so End - Start = (6, -4).
		// Start is therefore turned to look straight at End, down the slope.
		start.rotation = Quaternion.LookRotation(V(6, -4), Vector3.up);
		Obj("End", V(3, -2), slope.transform);
		// The 8 by 6 trigger covers x -4 to 4 and y -3 to 3 around the slope's centre. The 1 by 1
		// trigger at (-4.5, 2.5) sits just outside its upper-left corner, beside Start.
		Box2D(slope, 8, 6, 0, 0, true);
		Box2D(slope, 1, 1, -4.5f, 2.5f, true);

		GameObject wall = Obj("WallClimb", V(58, 0));
		PlatformWallClimb climb = wall.AddComponent<PlatformWallClimb>();
		Animated(wall);
		// WallTop is 3 units above the wall's base, higher than its 2-high trigger.
		climb.standingPoint = Obj("WallTop", V(0, 3), wall.transform).transform;
		Box2D(wall, 2, 2, 0, 1, true);

		GameObject zip = Obj("Zipline", V(64, 0));
		PlatformZipline zipline = zip.AddComponent<PlatformZipline>();
		Animated(zip);
		// The rope is 5 units up and tilted 60 degrees about z. The start point, wheel and grip
		// are 0.5 to the right of the pole, at heights 4, 6 and 5.8.
		zipline.speed = 10f;
		zipline.rope = Obj("Rope", V(0, 5), zip.transform).transform;
		zipline.rope.localEulerAngles = V(0, 0, 60);
		zipline.standingPoint = Obj("ZiplineStart", V(0.5f, 4), zip.transform).transform;
		zipline.wheel = Obj("ZiplineWheel", V(0.5f, 6), zip.transform).transform;
		zipline.grip = Obj("ZiplineGrip", V(0.5f, 5.8f), zip.transform).transform;
		// The 6 by 6 trigger is offset by (3, 3), so it spans 0 to 6 in both x and y from the
		// zipline's base, on its +x side only.
		Box2D(zip, 6, 6, 3, 3, true);

		GameObject capture = Obj("WheelCapture", V(76, 0));
		PlatformWheelCaptureScript wheel = capture.AddComponent<PlatformWheelCaptureScript>();
		// The capture gun is a separate scene object, not a child, placed at world (76, 4) above
		// the capture point.
		wheel.gun = Obj("CaptureGun", V(76, 4)).AddComponent<Rigidbody2D>();
		wheel.secondPipe = Obj("Pipe", V(76, 6));
		// The pipe gets two DistanceJoint2D components and the second starts disabled.
		// GetComponent returns the first, because components are found in the order they were
		// added.
		wheel.secondPipe.AddComponent<DistanceJoint2D>();
		wheel.secondPipe.AddComponent<DistanceJoint2D>().enabled = false;
		Box2D(capture, 2, 2, 0, 1, true);

		// The dead zone is a solid 4 by 1 box, not a trigger, lying 5 units below ground level.
		Box2D(Obj("DeadZone", V(82, -5)), 4, 1).gameObject.AddComponent<PlatformDeadZone>();

		// The level end at x 88 holds the level-complete panel as its uiThing.
		PlatformCheckpoint end = Obj("LevelEnd", V(88, 0)).AddComponent<PlatformCheckpoint>();
		end.uiThing = pgm.levelCompleteThing;
		Box2D(end.gameObject, 1, 2, 0, 1, true);
	}

	/// <summary>
	/// Every elevator has the same shape: a 2 by 2.5 trigger raised by half its height to stand on
	/// the origin, a Doors child at mid height, and the component added last.
	/// </summary>
	static PlatformElevator Elevator(string name, Vector3 position) {
		GameObject g = Obj(name, position);
		Animated(g);
		Obj("Doors", V(0, 1.25f), g.transform);
		Box2D(g, 2, 2.5f, 0, 1.25f, true);
		return g.AddComponent<PlatformElevator>();
	}
}
