/*
 * On the authoritative instance, spawns botCount bots from botPrefab at numbered spawn points.
 * Each bot is initialised with its player number, spawned on the network and registered with
 * GameController as "Bot".
 */
using System.Collections.Generic;
using UnityEngine;

public class BotController : Unity.Netcode.NetworkBehaviour
{
    [SerializeField]
    private GameObject botPrefab;

    [SerializeField]
    private int botCount = 1;

    private List<NetBot> bots = new List<NetBot>();

    public override void OnNetworkSpawn()
    {
        if(HasAuthority)
        {
            for(int i = 0; i < botCount; i++)
            {
                // Player numbers start at 1: botCount 2 gives players 1 and 2, and each gets its
                // own spawn point.
                int playerNum = i + 1;
                Transform spawn = SpawnManager.Instance.GetSpawnPoint(playerNum);
                NetBot bot =  Instantiate(botPrefab, spawn.position, spawn.rotation).GetComponentInChildren<NetBot>();
                // Init runs before NetworkObject.Spawn, so the number is set before the bot exists
                // on the network.
                bot.Init(playerNum);
                bot.GetComponent<Unity.Netcode.NetworkObject>().Spawn();
                bots.Add(bot);

                GameController.Instance.AddPlayer(playerNum, "Bot");
            }
        }
    }
}
