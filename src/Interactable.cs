/*
 * Abstract MonoBehaviour base requiring subclasses to implement CmdInteract and RpcInteract.
 */
using Mirror;
using UnityEngine;

public abstract class Interactable : MonoBehaviour
{
    public abstract void CmdInteract();
    public abstract void RpcInteract();
}
