// Stand-in for PUN classic's PhotonView and RPC types: PhotonView, PunRPC, PhotonTargets, PhotonStream and
// PhotonMessageInfo. A view's ID tells its owner (viewID / 1000 is the owner's actor number, 0 a scene view
// that the master client controls). RPCs reach the [PunRPC] methods of the local view's object when the target
// includes the local client, and are kept as sent when it includes others; OnPhotonSerializeView is called on the
// local client's views on each send tick.
using System.Collections;
using System.Linq;
using System.Reflection;
using UnityEngine;

[System.AttributeUsage(System.AttributeTargets.Method)]
public class PunRPC : System.Attribute { }

public enum PhotonTargets
{
    All,
    Others,
    MasterClient,
    AllBuffered,
    AllViaServer
}

public class PhotonView : MonoBehaviour
{
    internal const int MaxViewIds = 1000;
    int id;
    int ownerId;

    public int viewID
    {
        get => id;
        set { id = value; ownerId = value / MaxViewIds; }
    }

    /// <summary>The player in the room who owns the view; null for a scene view.</summary>
    public PhotonPlayer owner => PhotonServer.room?.players.FirstOrDefault(p => p.ID == ownerId);

    public bool isMine => PhotonServer.room != null &&
        (ownerId == PhotonNetwork.player.ID || (ownerId == 0 && PhotonNetwork.isMasterClient));

    public void RPC(string methodName, PhotonTargets target, params object[] parameters)
    {
        if (PhotonServer.room == null)
        {
            Debug.LogWarning("RPCs can only be sent in rooms. Call of \"" + methodName + "\" is not sent.");
            return;
        }
        if (id == 0)
        {
            Debug.LogError("Illegal view ID 0 for RPC \"" + methodName + "\" on " + gameObject.name);
            return;
        }
        if (target != PhotonTargets.MasterClient || !PhotonNetwork.isMasterClient) PhotonServer.sentRpcs.Add((id, methodName, target, parameters));
        switch (target)
        {
            case PhotonTargets.All:
            case PhotonTargets.AllBuffered:
                Execute(methodName, parameters);
                break;
            case PhotonTargets.MasterClient:
                if (PhotonNetwork.isMasterClient) Execute(methodName, parameters);
                break;
            case PhotonTargets.AllViaServer:
                PhotonServer.Enqueue(() => { if (this != null) Execute(methodName, parameters); });
                break;
        }
    }

    /// <summary>The object's behaviours write their state to the stream, or read it, with OnPhotonSerializeView.</summary>
    internal void Serialize(PhotonStream stream)
    {
        foreach (var mb in GetComponents<MonoBehaviour>())
            if (mb != this) Engine.Call(mb, "OnPhotonSerializeView", stream, new PhotonMessageInfo());
    }

    /// <summary>Calls the [PunRPC] method of that name, whose parameters fit, on each MonoBehaviour of the object.</summary>
    internal void Execute(string methodName, object[] args)
    {
        bool found = false;
        foreach (var mb in GetComponents<MonoBehaviour>())
        {
            MethodInfo m = mb.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .FirstOrDefault(x => x.Name == methodName && x.IsDefined(typeof(PunRPC), true) && Fits(x, args));
            if (m == null) continue;
            found = true;
            try
            {
                if (m.Invoke(mb, args) is IEnumerator routine) mb.StartCoroutine(routine);
            }
            catch (TargetInvocationException ex) { Engine.LogException(ex.InnerException); }
        }
        if (!found)
            Debug.LogError("PhotonView with ID " + id + " has no [PunRPC] method \"" + methodName + "\" taking (" +
                string.Join(", ", args.Select(a => a?.GetType().Name ?? "null")) + ")");
    }

    static bool Fits(MethodInfo m, object[] args)
    {
        ParameterInfo[] ps = m.GetParameters();
        if (ps.Length != args.Length) return false;
        for (int i = 0; i < ps.Length; i++)
        {
            if (args[i] == null ? ps[i].ParameterType.IsValueType : !ps[i].ParameterType.IsInstanceOfType(args[i])) return false;
        }
        return true;
    }
}

public class PhotonStream
{
    readonly System.Collections.Generic.List<object> data;
    int next;

    /// <summary>A writing stream starts empty; a reading stream reads the given values in order.</summary>
    public PhotonStream(bool write, object[] incomingData)
    {
        isWriting = write;
        data = new System.Collections.Generic.List<object>(incomingData ?? new object[0]);
    }

    public bool isWriting { get; }
    public void SendNext(object obj) => data.Add(obj);
    public object ReceiveNext() => data[next++];
    internal object[] ToArray() => data.ToArray();
}

public struct PhotonMessageInfo { }
