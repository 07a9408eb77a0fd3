/*
 * Saves the player's checkpoint the first time a collider tagged Player enters this trigger;
 * checkpointStored makes later entries do nothing.
 */
using UnityEngine;

public class PlatformSpawnerCheckpoint : MonoBehaviour
{
    bool checkpointStored = false;

    PlatformPlayerController player;

    void Awake()
    {
        player = FindObjectOfType<PlatformPlayerController>();
    }
    void OnTriggerEnter2D(Collider2D c)
    {
        if (!checkpointStored && c.tag == "Player")
        {
            checkpointStored = true;
            player.SaveCheckpoint();
        }
    }
}
