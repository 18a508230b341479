/*
 * Level behaviour that unlocks the door when the level's action begins and, when the door is
 * entered, logs the exit with world and dungeon ids and bread count, then calls GameOver(true).
 */
using UnityEngine;

public class LevelSpiderA : LevelBase {

    public override void Start () {
        base.Start ();
        Logic.OnDoorEnter = onDoorEnter;
    }

    public override void BeginAction () {
        Logic.UnlockDoor();
    }

    void onDoorEnter () {

        var dungeon = GameLogic.Instance.dungeon;

        var did = GameManager.Instance.GetDungeonId(dungeon);
        var wid = GameManager.Instance.GetWorldId(did);

        FlurryLogic.Instance.LogExitLevel(wid, did, GameManager.Instance.breadsUsedOnLevel, LevelExitType.Door);
        Logic.GameOver(true);
    }

}
