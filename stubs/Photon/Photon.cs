// Stand-in for Photon PUN 2, offline: this machine is the master client, views get ids here and RPCs run here at once.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Photon.Pun
{
    public enum RpcTarget
    {
        All,
        Others,
        OthersBuffered,
    }

    public class DefaultPool
    {
        // Prefabs by name, looked at before the game's own (cards register here).
        public readonly Dictionary<string, GameObject> ResourceCache = new Dictionary<string, GameObject>();
    }

    public static class PhotonNetwork
    {
        /// <summary>
        /// Offline from the start here, whereas PUN's OfflineMode begins false.
        /// </summary>
        public static bool OfflineMode = true;
        /// <summary>
        /// Fixed true in this stub. In PUN it holds only offline or for the room's master client.
        /// </summary>
        public static bool IsMasterClient => true;
        public static readonly DefaultPool PrefabPool = new DefaultPool();

        private static readonly Dictionary<int, PhotonView> views = new Dictionary<int, PhotonView>();
        private static int lastViewID = 1000;

        // The prefab is found by name: a registered one, the player prefab, or "folder/name" in Resources.
        // Like PUN, the copy is made inactive, its views get ids, and then it is activated.
        public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group = 0, object[] data = null)
        {
            GameObject prefab = FindPrefab(prefabName);
            if (prefab == null)
            {
                Debug.LogError("PhotonNetwork.Instantiate: no prefab named " + prefabName);
                return null;
            }
            bool wasActive = prefab.activeSelf;
            if (wasActive)
            {
                prefab.SetActive(false);
            }
            GameObject obj = UnityEngine.Object.Instantiate(prefab, position, rotation);
            if (wasActive)
            {
                prefab.SetActive(true);
            }
            foreach (PhotonView view in obj.GetComponentsInChildren<PhotonView>(true))
            {
                AllocateViewID(view);
            }
            obj.SetActive(true);
            return obj;
        }

        private static GameObject FindPrefab(string prefabName)
        {
            if (PrefabPool.ResourceCache.TryGetValue(prefabName, out GameObject cached) && cached != null)
            {
                return cached;
            }
            // Unlike PUN's default pool, which loads prefabs by Resources path, the stub also
            // matches the player prefab held by PlayerAssigner.
            if (PlayerAssigner.instance != null && PlayerAssigner.instance.playerPrefab != null
                && PlayerAssigner.instance.playerPrefab.name == prefabName)
            {
                return PlayerAssigner.instance.playerPrefab;
            }
            int slash = prefabName.LastIndexOf('/');
            string folder = slash < 0 ? "" : prefabName.Substring(0, slash);
            string name = prefabName.Substring(slash + 1);
            return Resources.LoadAll<GameObject>(folder).FirstOrDefault(g => g != null && g.name == name);
        }

        public static void Destroy(GameObject obj)
        {
            UnityEngine.Object.Destroy(obj);
        }

        public static PhotonView GetPhotonView(int viewID)
        {
            return views.TryGetValue(viewID, out PhotonView view) && view != null ? view : null;
        }

        public static bool AllocateViewID(PhotonView view)
        {
            view.ViewID = NextViewID();
            return true;
        }

        // Ids count up from 1001, skipping live views; they start over with a fresh game.
        internal static void ResetViewIDs()
        {
            lastViewID = 1000;
        }

        private static int NextViewID()
        {
            do
            {
                lastViewID++;
            }
            while (GetPhotonView(lastViewID) != null);
            return lastViewID;
        }

        internal static void Register(PhotonView view)
        {
            views[view.ViewID] = view;
        }

        internal static void Unregister(PhotonView view)
        {
            if (views.TryGetValue(view.ViewID, out PhotonView known) && ReferenceEquals(known, view))
            {
                views.Remove(view.ViewID);
            }
        }
    }

    public class PhotonView : MonoBehaviour
    {
        private int viewID;

        public int ViewID
        {
            get => viewID;
            set
            {
                PhotonNetwork.Unregister(this);
                viewID = value;
                if (value != 0)
                {
                    PhotonNetwork.Register(this);
                }
            }
        }

        public bool IsMine => true;

        // Views not made by PhotonNetwork.Instantiate (scene objects, plain copies) get an id here.
        private void Awake()
        {
            if (viewID == 0 || PhotonNetwork.GetPhotonView(viewID) != this)
            {
                PhotonNetwork.AllocateViewID(this);
            }
        }

        private void OnDestroy()
        {
            PhotonNetwork.Unregister(this);
        }

        // Calls the named method on every component of this object that has one taking these arguments.
        // Offline, nobody else gets it, so RpcTarget.Others does nothing.
        public void RPC(string methodName, RpcTarget target, params object[] parameters)
        {
            if (target == RpcTarget.Others || target == RpcTarget.OthersBuffered)
            {
                return;
            }
            parameters = parameters ?? new object[0];
            foreach (MonoBehaviour behaviour in GetComponents<MonoBehaviour>())
            {
                // The stub calls any method with a matching name and argument types, with no need
                // for PunRPC. PUN calls only methods marked PunRPC and logs an error when none is
                // found, while here a miss does nothing.
                MethodInfo method = FindMethod(behaviour.GetType(), methodName, parameters);
                if (method != null)
                {
                    method.Invoke(behaviour, BindingFlags.DoNotWrapExceptions, null, parameters, null);
                }
            }
        }

        private static MethodInfo FindMethod(Type type, string name, object[] args)
        {
            for (; type != null; type = type.BaseType)
            {
                foreach (MethodInfo method in type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    ParameterInfo[] ps = method.GetParameters();
                    if (method.Name == name && ps.Length == args.Length
                        && ps.Select((p, i) => args[i] == null ? !p.ParameterType.IsValueType : p.ParameterType.IsInstanceOfType(args[i])).All(ok => ok))
                    {
                        return method;
                    }
                }
            }
            return null;
        }
    }
}
