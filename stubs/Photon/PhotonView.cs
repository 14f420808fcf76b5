// Stand-in for PUN 1.x's Photon.MonoBehaviour, PhotonView, PhotonStream and PhotonMessageInfo (own code, written from the game's callers).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Photon
{
    public class MonoBehaviour : UnityEngine.MonoBehaviour
    {
        // Scenes and prefabs here carry no PhotonView, so one is added the first time it is asked for.
        public PhotonView photonView
        {
            get
            {
                if (gameObject == null) return null;
                PhotonView view = gameObject.GetComponent<PhotonView>();
                // PUN's getter gives null here instead of adding a component.
                if (view == null) view = gameObject.AddComponent<PhotonView>();
                view.EnsureRegistered();
                return view;
            }
        }
    }
}

public class PhotonView : Photon.MonoBehaviour
{
    private static readonly Dictionary<int, PhotonView> views = new Dictionary<int, PhotonView>();
    private static int lastViewId;

    private int viewIdField;
    private bool serializeFailed;
    public int ownerId;
    public int group;
    public object[] instantiationData;
    public ViewSynchronization synchronization = ViewSynchronization.UnreliableOnChange;
    private Component observedField;
    public Component observed { get { return observedField; } set { observedField = value; } }

    public int viewID
    {
        get { return viewIdField; }
        set
        {
            if (viewIdField != 0) views.Remove(viewIdField);
            viewIdField = value;
            if (value != 0) views[value] = this;
        }
    }

    public bool isSceneView { get { return ownerId == 0; } }
    public PhotonPlayer owner { get { return PhotonPlayer.Find(ownerId); } }
    public bool isMine
    {
        get { return PhotonNetwork.offlineMode || ownerId == PhotonNetwork.player.ID || (ownerId == 0 && PhotonNetwork.isMasterClient); }
    }

    internal void EnsureRegistered()
    {
        if (viewIdField == 0 || !views.ContainsKey(viewIdField) || views[viewIdField] != this) viewID = ++lastViewId;
    }

    internal static int AllocateViewId() { return ++lastViewId; }

    internal static List<PhotonView> All()
    {
        var list = new List<PhotonView>();
        foreach (var kv in new List<KeyValuePair<int, PhotonView>>(views))
        {
            if (kv.Value == null) views.Remove(kv.Key); else list.Add(kv.Value);
        }
        return list;
    }

    private void OnDestroy()
    {
        PhotonView registered;
        if (views.TryGetValue(viewIdField, out registered) && ReferenceEquals(registered, this)) views.Remove(viewIdField);
    }

    public static PhotonView Get(Component component) { return component == null ? null : component.GetComponent<PhotonView>(); }
    public static PhotonView Get(GameObject gameObj) { return gameObj == null ? null : gameObj.GetComponent<PhotonView>(); }
    public static PhotonView Find(int viewID)
    {
        PhotonView view;
        return views.TryGetValue(viewID, out view) && view != null ? view : null;
    }

    public void RPC(string methodName, PhotonTargets target, params object[] parameters)
    {
        if (!PhotonNetwork.inRoom && !PhotonNetwork.offlineMode)
        {
            Debug.LogError("PhotonView: RPC '" + methodName + "' can only be sent in rooms.");
            return;
        }
        switch (target)
        {
            case PhotonTargets.All:
            case PhotonTargets.AllBuffered:
                ExecuteRpc(methodName, parameters);
                break;
            case PhotonTargets.MasterClient:
                if (PhotonNetwork.isMasterClient) ExecuteRpc(methodName, parameters);
                break;
            case PhotonTargets.AllViaServer:
            case PhotonTargets.AllBufferedViaServer:
                // The call runs on a later frame, from the queue, whereas PUN runs it when the
                // server echoes it back. No target here is buffered for players who join later,
                // unlike PUN's Buffered targets.
                PhotonNetwork.Enqueue(() => { if (this != null) ExecuteRpc(methodName, parameters); });
                break;
            default:
                break; // Others / OthersBuffered: no other client exists in this process.
        }
    }

    public void RPC(string methodName, PhotonPlayer targetPlayer, params object[] parameters)
    {
        if (!PhotonNetwork.inRoom && !PhotonNetwork.offlineMode)
        {
            Debug.LogError("PhotonView: RPC '" + methodName + "' can only be sent in rooms.");
            return;
        }
        if (targetPlayer != null && targetPlayer.isLocal) ExecuteRpc(methodName, parameters);
    }

    private void ExecuteRpc(string methodName, object[] args)
    {
        args = args ?? new object[0];
        if (PhotonNetwork.logLevel == PhotonLogLevel.Full) Debug.Log("PUN: RPC " + methodName + " to " + PhotonNetwork.player.name);
        bool found = false;
        foreach (var component in gameObject.GetComponents<UnityEngine.MonoBehaviour>())
        {
            if (component == null) continue;
            for (Type t = component.GetType(); t != null && t != typeof(UnityEngine.MonoBehaviour); t = t.BaseType)
            {
                foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != methodName || !IsRpc(m)) continue;
                    object[] callArgs = MatchArgs(m.GetParameters(), args);
                    if (callArgs == null) continue;
                    found = true;
                    var routine = Engine.Call(component, m, callArgs) as IEnumerator;
                    if (routine != null) component.StartCoroutine(routine);
                }
            }
        }
        if (!found) Debug.LogError("PhotonView with ID " + viewID + " has no method \"" + methodName + "\" marked with the [RPC] attribute that takes " + args.Length + " argument(s).");
    }

    private static bool IsRpc(MethodInfo m)
    {
        foreach (var a in m.GetCustomAttributes(true))
        {
            string n = a.GetType().Name;
            if (n == "RPC" || n == "RPCAttribute" || n == "PunRPC") return true;
        }
        return false;
    }

    private object[] MatchArgs(ParameterInfo[] ps, object[] args)
    {
        int n = ps.Length;
        bool withInfo = n == args.Length + 1 && ps[n - 1].ParameterType == typeof(PhotonMessageInfo);
        if (n != args.Length && !withInfo) return null;
        for (int i = 0; i < args.Length; i++)
        {
            Type pt = ps[i].ParameterType;
            if (args[i] == null ? pt.IsValueType : !pt.IsInstanceOfType(args[i])) return null;
        }
        if (!withInfo) return args;
        var callArgs = new object[n];
        Array.Copy(args, callArgs, args.Length);
        callArgs[n - 1] = new PhotonMessageInfo(PhotonNetwork.player, PhotonNetwork.time, this);
        return callArgs;
    }

    // Owner side of OnPhotonSerializeView: the written values go nowhere, since no other client exists.
    internal void Serialize()
    {
        if (serializeFailed || synchronization == ViewSynchronization.Off || !isMine || !gameObject.activeInHierarchy) return;
        var targets = new List<Component>();
        if (observed != null) targets.Add(observed);
        else foreach (var c in gameObject.GetComponents<UnityEngine.MonoBehaviour>()) if (c != null && !(c is PhotonView)) targets.Add(c);
        var stream = new PhotonStream(true, null);
        var info = new PhotonMessageInfo(PhotonNetwork.player, PhotonNetwork.time, this);
        foreach (var c in targets)
        {
            MethodInfo m = Messages.Find(c.GetType(), "OnPhotonSerializeView", 2);
            if (m == null || m.GetParameters().Length != 2) continue;
            try { m.Invoke(c, new object[] { stream, info }); }
            catch (Exception e)
            {
                serializeFailed = true; // reported once, not at every send
                Engine.Report(e);
            }
        }
    }

    public override string ToString()
    {
        return string.Format("View ({0}){1} on {2}", viewID, isSceneView ? " (scene)" : "", gameObject != null ? gameObject.name : "GO==null");
    }
}

public class PhotonStream
{
    private readonly bool write;
    private readonly List<object> data;
    private int readPos;

    public PhotonStream(bool write, object[] incomingData)
    {
        this.write = write;
        data = incomingData == null ? new List<object>() : new List<object>(incomingData);
    }

    public bool isWriting { get { return write; } }
    public bool isReading { get { return !write; } }
    public int Count { get { return data.Count; } }

    public void SendNext(object obj)
    {
        if (!write) { Debug.LogError("PhotonStream: SendNext() while reading."); return; }
        data.Add(obj);
    }

    public object ReceiveNext()
    {
        if (write) { Debug.LogError("PhotonStream: ReceiveNext() while writing."); return null; }
        return readPos < data.Count ? data[readPos++] : null;
    }

    public void Serialize<T>(ref T obj)
    {
        if (write) data.Add(obj);
        else if (readPos < data.Count) obj = (T)data[readPos++];
    }

    public object[] ToArray() { return data.ToArray(); }
}

public struct PhotonMessageInfo
{
    private readonly double timeStamp;
    public PhotonPlayer sender;
    public PhotonView photonView;

    public PhotonMessageInfo(PhotonPlayer player, double timestamp, PhotonView view)
    {
        sender = player;
        timeStamp = timestamp;
        photonView = view;
    }

    public double timestamp { get { return timeStamp; } }

    public override string ToString() { return string.Format("[PhotonMessageInfo: Sender='{0}' Senttime={1}]", sender, timestamp); }
}
