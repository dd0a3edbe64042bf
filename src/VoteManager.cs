/*
 * Carries player actions over the network: the owning client calls a Command with a target, the
 * server refuses a target equal to the caller, and a ClientRpc passes both NetworkIdentities so
 * every client updates the target's kick votes, kill votes or saved flag. Watch instead sends the
 * target's role and name through the caller's RpcTellRole.
 */
using Mirror;
using UnityEngine;

public class VoteManager : NetworkBehaviour
{
    [SyncVar]
    private PlayerController myPlayer;

    public override void OnStartServer()
    {
        // Set only on the server, which is where the Commands below run and read it.
        myPlayer = GetComponent<PlayerController>();
    }

    #region Vote

    [Command]
    public void CmdOnVote(PlayerController player)
    {
        if(player == myPlayer)
        {
            return;
        }
        RpcOnVote(player.netIdentity, myPlayer.netIdentity);
    }

    [ClientRpc]
    public void RpcOnVote(NetworkIdentity playerIdentity, NetworkIdentity myIdentity)
    {
        // Each client looks the identities back up as PlayerController components, so the caller
        // is added to the target's kickVotes on every client.
        playerIdentity.GetComponent<PlayerController>().kickVotes.Add(myIdentity.GetComponent<PlayerController>());
        Debug.Log("Stark ass red");
    }

    #endregion

    #region Kill Vote

    [Command]
    public void CmdOnKill(PlayerController player)
    {
        if (player == myPlayer)
        {
            return;
        }
        RpcOnKill(player.netIdentity, myPlayer.netIdentity);
    }

    [ClientRpc]
    public void RpcOnKill(NetworkIdentity playerIdentity, NetworkIdentity myIdentity)
    {
        playerIdentity.GetComponent<PlayerController>().killVotes.Add(myIdentity.GetComponent<PlayerController>());
    }

    #endregion

    #region Heal

    [Command]
    public void CmdOnHeal(PlayerController player)
    {
        if (player == myPlayer)
        {
            return;
        }
        RpcOnHeal(player.netIdentity, myPlayer.netIdentity);
    }

    [ClientRpc]
    public void RpcOnHeal(NetworkIdentity playerIdentity, NetworkIdentity myIdentity)
    {
        playerIdentity.GetComponent<PlayerController>().isSaved = true;
    }
    #endregion

    #region Watch

    [Command]
    public void CmdOnWatch(PlayerController player)
    {
        if (player == myPlayer)
        {
            return;
        }
        myPlayer.RpcTellRole(player.playerRole, player.DisplayName);
    }

    [ClientRpc]
    public void RpcOnWatch(NetworkIdentity playerIdentity, NetworkIdentity myIdentity)
    {
        myIdentity.GetComponent<PlayerController>().RpcTellRole(playerIdentity.GetComponent<PlayerController>().playerRole, playerIdentity.GetComponent<PlayerController>().DisplayName);
        
    }
    #endregion

}
