// Stand-in for PUN classic's PhotonView, PunRPC, PhotonTargets, PhotonPlayer and PhotonMessageInfo (one local client).
using System;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;

public enum PhotonTargets { All, Others, AllBuffered, AllViaServer, AllBufferedViaServer }

[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute { }

public class PhotonPlayer
{
	internal readonly int ID;
	public object TagObject;

	internal PhotonPlayer(int id) { ID = id; }
}

public struct PhotonMessageInfo
{
	public PhotonPlayer sender { get; }

	internal PhotonMessageInfo(PhotonPlayer sender) { this.sender = sender; }
}

public class PhotonView : UnityEngine.MonoBehaviour
{
	// 0 for a view placed in a scene; PhotonNetwork.Instantiate gives its copies an id of their own.
	public int viewID;

	// The one local client owns every view: the ones it instantiates, and the scene's as the master client.
	public bool isMine { get { return true; } }

	// Every target that includes this client runs the [PunRPC] method at once on this GameObject's
	// components; Others reaches nobody, as there is no other client.
	public void RPC(string methodName, PhotonTargets target, params object[] parameters)
	{
		if (target == PhotonTargets.Others)
			return;
		parameters = parameters ?? new object[0];
		bool found = false;
		foreach (var component in GetComponents<UnityEngine.MonoBehaviour>())
		{
			if (component == null)
				continue;
			MethodInfo method = FindRpc(component.GetType(), methodName, parameters);
			if (method == null)
				continue;
			found = true;
			try
			{
				method.Invoke(component, parameters);
			}
			catch (TargetInvocationException e)
			{
				ExceptionDispatchInfo.Capture(e.InnerException).Throw();
			}
		}
		if (!found)
			Debug.LogError("PhotonView with ID " + viewID + " on " + gameObject.name + " has no method \"" + methodName + "\" marked with [PunRPC] that takes " + parameters.Length + " argument(s) of these types.");
	}

	static MethodInfo FindRpc(Type type, string name, object[] args)
	{
		for (; type != null && type != typeof(UnityEngine.MonoBehaviour); type = type.BaseType)
		{
			foreach (var method in type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if (method.Name != name || method.GetCustomAttribute<PunRPC>() == null)
					continue;
				if (PhotonNetwork.ArgumentsFit(method.GetParameters(), args))
					return method;
			}
		}
		return null;
	}
}
