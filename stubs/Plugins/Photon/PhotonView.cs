// Stand-in for PUN 1.x's PhotonView, Photon.MonoBehaviour, [RPC], PhotonMessageInfo and PhotonStream: RPCs reach
// the scripts of the view's own object when their target includes this (the only) client; the observed script's
// OnPhotonSerializeView writes or reads the view's updates.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Photon
{
	/// <summary>A script with a photonView; an object that holds none gets the scene view its scene would have held.</summary>
	public class MonoBehaviour : UnityEngine.MonoBehaviour
	{
		public PhotonView photonView
		{
			get
			{
				PhotonView view = GetComponent<PhotonView>();
				if (view == null)
				{
					view = gameObject.AddComponent<PhotonView>();
					view.viewID = PhotonNetwork.AllocateSceneViewID();
				}
				return view;
			}
		}
	}
}

/// <summary>Marks a method that PhotonView.RPC may call.</summary>
[AttributeUsage(AttributeTargets.Method)]
public class RPCAttribute : Attribute
{
}

public class PhotonMessageInfo
{
	public PhotonPlayer sender;
	public PhotonView photonView;
	private readonly double m_Timestamp;

	public PhotonMessageInfo(PhotonPlayer player, double timestamp, PhotonView view)
	{
		sender = player;
		m_Timestamp = timestamp;
		photonView = view;
	}

	public double timestamp { get { return m_Timestamp; } }
}

/// <summary>Values written by the owner of a view and read, in the same order, by the others.</summary>
public class PhotonStream
{
	private readonly bool m_Write;
	private readonly List<object> m_Data;
	private int m_Read;

	public PhotonStream(bool write, object[] incomingData)
	{
		m_Write = write;
		m_Data = incomingData == null ? new List<object>() : new List<object>(incomingData);
	}

	public bool isWriting { get { return m_Write; } }

	public void SendNext(object obj)
	{
		m_Data.Add(obj);
	}

	public object ReceiveNext()
	{
		return m_Data[m_Read++];
	}

	public void Serialize(ref Vector3 obj)
	{
		if (m_Write)
		{
			SendNext(obj);
		}
		else
		{
			obj = (Vector3)ReceiveNext();
		}
	}
}

public class PhotonView : UnityEngine.MonoBehaviour
{
	[SerializeField] internal int m_ViewId;

	public Component observed { get; set; }

	public int viewID
	{
		get { return m_ViewId; }
		set
		{
			PhotonNetwork.Register(this, m_ViewId, value);
			m_ViewId = value;
		}
	}

	/// <summary>Scene views (ids below 1000) have owner 0 and belong to the master client.</summary>
	public int ownerId { get { return m_ViewId / PhotonNetwork.MAX_VIEW_IDS; } }
	public PhotonPlayer owner { get { return PhotonPlayer.Find(ownerId); } }
	public bool isMine { get { return ownerId == PhotonNetwork.player.ID || (ownerId == 0 && PhotonNetwork.isMasterClient); } }

	public static PhotonView Get(Component component)
	{
		return component.GetComponent<PhotonView>();
	}

	public static PhotonView Find(int viewID)
	{
		return PhotonNetwork.FindView(viewID);
	}

	public void RPC(string methodName, PhotonTargets target, params object[] parameters)
	{
		bool reachesMe = target == PhotonTargets.All || target == PhotonTargets.AllBuffered || target == PhotonTargets.AllViaServer
			|| target == PhotonTargets.AllBufferedViaServer || (target == PhotonTargets.MasterClient && PhotonNetwork.isMasterClient);
		Execute(methodName, reachesMe, parameters);
	}

	public void RPC(string methodName, PhotonPlayer targetPlayer, params object[] parameters)
	{
		Execute(methodName, targetPlayer == PhotonNetwork.player, parameters);
	}

	/// <summary>The observed script writes or reads the stream, as PUN calls it on a script that implements it.</summary>
	internal void Serialize(PhotonStream stream, PhotonMessageInfo info)
	{
		MethodInfo method = observed == null ? null : observed.GetType().GetMethod("OnPhotonSerializeView", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
		if (method != null)
		{
			method.Invoke(observed, BindingFlags.DoNotWrapExceptions, null, new object[] { stream, info }, null);
		}
	}

	private void OnDestroy()
	{
		PhotonNetwork.Register(this, m_ViewId, 0);
	}

	private void Execute(string methodName, bool reachesMe, object[] parameters)
	{
		if (!PhotonNetwork.inRoom)
		{
			Debug.LogWarning("Cannot send RPCs in Lobby! RPC dropped: " + methodName);
			return;
		}
		if (!reachesMe)
		{
			return;
		}
		parameters = parameters ?? new object[0];
		bool found = false;
		foreach (UnityEngine.MonoBehaviour script in GetComponents<UnityEngine.MonoBehaviour>())
		{
			for (Type type = script.GetType(); type != null && type != typeof(UnityEngine.MonoBehaviour); type = type.BaseType)
			{
				MethodInfo method = FindRpc(type, methodName, parameters);
				if (method != null)
				{
					found = true;
					method.Invoke(script, BindingFlags.DoNotWrapExceptions, null, parameters, null);
					break;
				}
			}
		}
		if (!found)
		{
			Debug.LogError("PhotonView with ID " + m_ViewId + " has no method \"" + methodName + "\" marked with the [RPC] property that takes " + parameters.Length + " argument(s)");
		}
	}

	private static MethodInfo FindRpc(Type type, string methodName, object[] parameters)
	{
		foreach (MethodInfo method in type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
		{
			if (method.Name != methodName || !method.IsDefined(typeof(RPCAttribute), true))
			{
				continue;
			}
			ParameterInfo[] expected = method.GetParameters();
			bool fits = expected.Length == parameters.Length;
			for (int i = 0; fits && i < expected.Length; i++)
			{
				fits = parameters[i] == null ? !expected[i].ParameterType.IsValueType : expected[i].ParameterType.IsInstanceOfType(parameters[i]);
			}
			if (fits)
			{
				return method;
			}
		}
		return null;
	}
}
