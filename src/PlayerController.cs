using Photon.Pun;
using UnityEngine;

/// <summary>
/// A player's run on the course: its time and hits, counted on the owner's client, and its finish.
/// </summary>
public class PlayerController : MonoBehaviourPun
{
    public PlayerState state = PlayerState.Pregame;
    public float runTime;
    public int hitCounter;
    /// <summary>
    /// Nametag shown over this player.
    /// </summary>
    public PlayerNametag nametag;

    #region RPCs
    /// <summary>
    /// Runs on every client for the new player: names its nametag and starts the run.
    /// </summary>
    [PunRPC]
    public void Initialize(string nickName)
    {
        nametag.SetPlayerNametag(nickName, transform, new Vector3(0, 1, 0));
        state = PlayerState.InProgress;
        Debug.Log(nickName + " has spawned in!");
    }

    /// <summary>
    /// A run that never reached the goal is shown as RETIRED.
    /// </summary>
    [PunRPC]
    public void CheckDidNotComplete()
    {
        if (state != PlayerState.Success)
        {
            runTime = float.MaxValue;
        }
    }

    [PunRPC]
    public void EndGameSelf()
    {
        if (!photonView.IsMine) return;
        GameManager.instance.gameEnded = true;
        MenuUI.instance.SwitchToGameplayEndScreen();
        InputManager.SwitchToUIControls();
    }

    /// <summary>
    /// Only the owner sends its score, so each client lists each player once.
    /// </summary>
    [PunRPC]
    public void SendScoresToGameplayEnd()
    {
        if (!photonView.IsMine) return;
        MenuUI.instance.photonView.RPC("UpdateEndScores", RpcTarget.All, photonView.Owner.ActorNumber, runTime, hitCounter);
    }
    #endregion

    private void Update()
    {
        if (!photonView.IsMine || state != PlayerState.InProgress || GameManager.instance.gameEnded) return;
        runTime += Time.deltaTime;
        if (InputManager.PlayerFireWasPressedThisFrame())
        {
            hitCounter++;
        }
    }

    /// <summary>
    /// Called by the course's goal when this player reaches it; a second call does nothing.
    /// </summary>
    public void ReachedGoal()
    {
        if (state != PlayerState.InProgress) return;
        state = PlayerState.Success;
        GameManager.instance.photonView.RPC("RecordPlayerFinish", RpcTarget.AllBuffered, photonView.Owner.ActorNumber, runTime, hitCounter);
    }
}
