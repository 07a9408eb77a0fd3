// The maze: grid points 4 apart under the maze parent, each a trigger box with
// StealthReceiveTargetTap, tagged by the map below (top row first): G point, E empty, * gem,
// B bomb, W wall. The player starts on the bottom-left point.
using UnityEngine;

public static partial class Scenes {

	static readonly string[] maze = { "GEWG", "G*GB", "GE*G", "GGGW" };

	static void StealthGame() {
		Transform parent = Obj("Maze").transform;
		for (int row = 0; row < maze.Length; row++)
			for (int x = 0; x < maze[row].Length; x++) {
				int z = maze.Length - 1 - row;
				char c = maze[row][x];
				string tag = c == 'E' ? "StealthEmpty" : c == '*' ? "StealthGem" : c == 'B' ? "StealthBomb" : c == 'W' ? "StealthWall" : "GridPoint";
				GameObject point = Obj("Point_" + x + "_" + z, V(4 * x, 0, 4 * z), parent, tag);
				Box(point, Vector3.one, trigger: true);
				point.AddComponent<StealthReceiveTargetTap>();
				if (c == '*') {
					point.AddComponent<MeshRenderer>();
					Obj("Gem_" + x + "_" + z, parent: point.transform).AddComponent<Rotate>().speed = V(0, 3);
				}
			}

		GameObject player = Obj("Player");
		player.AddComponent<Rigidbody>();
		Box(player, V(0.5f, 0.5f, 0.5f));
		StealthPlayerController spc = player.AddComponent<StealthPlayerController>();
		spc.anim = player.AddComponent<Animator>();
		spc.maze = parent;
		spc.speed = 8;
		spc.rotationSpeed = 180;

		StealthGameManager sgm = Obj("StealthGameManager").AddComponent<StealthGameManager>();
		sgm.player = spc;
		sgm.gemText = Text("Gems", "0");
		sgm.gameOverThing = Panel("GameOverPanel");
		spc.sgm = sgm;

		SceneClicks clicks = Obj("SceneClicks").AddComponent<SceneClicks>();
		clicks.pauseThing = Panel("PausePanel");
		clicks.disableWhenPause = Panel("Controls", true);
	}
}
