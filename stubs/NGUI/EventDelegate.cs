// Stand-in for NGUI's EventDelegate: a callback, or a method found by name on a target and called with preset parameter values.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;

[Serializable]
public class EventDelegate
{
	public delegate void Callback();

	// An engine object is kept in obj, so it survives Instantiate (pointed at the copy); other values only live at run time, as in Unity.
	[Serializable]
	public class Parameter
	{
		public UnityEngine.Object obj;
		[NonSerialized] object mValue;

		public Parameter() { }
		public Parameter(object val) { value = val; }

		public object value
		{
			get { return mValue != null ? mValue : obj; }
			set
			{
				obj = value as UnityEngine.Object;
				mValue = obj == null ? value : null;
			}
		}
	}

	// Target, method name and parameters survive Instantiate; a callback does not, as in Unity.
	MonoBehaviour mTarget;
	string mMethodName;
	Parameter[] mParameters = new Parameter[0];
	[NonSerialized] MethodInfo mMethod;
	[NonSerialized] Callback mCallback;

	public EventDelegate() { }

	public EventDelegate(Callback call) { mCallback = call; }

	public EventDelegate(MonoBehaviour target, string methodName)
	{
		mTarget = target;
		mMethodName = methodName;
		if (method == null)
		{
			// Unlike NGUI, whose constructor only stores the target and method name and finds the
			// method later, this stub looks the method up at once, logs an error if none is found
			// and sizes the parameter array to the method's parameters.
			Debug.LogError("EventDelegate: no method " + methodName + " on " + (target != null ? target.GetType().Name : "null"));
			return;
		}
		mParameters = new Parameter[mMethod.GetParameters().Length];
		for (int i = 0; i < mParameters.Length; i++) mParameters[i] = new Parameter();
	}

	// Found by name on the target's runtime type or its base types, private ones too.
	MethodInfo method
	{
		get
		{
			if (mMethod == null && (object)mTarget != null && !string.IsNullOrEmpty(mMethodName))
				mMethod = FindMethod(mTarget.GetType(), mMethodName);
			return mMethod;
		}
	}

	public Parameter[] parameters { get { return mParameters; } }

	public bool isValid { get { return mCallback != null || (mTarget != null && method != null); } }

	public bool Execute()
	{
		if (mCallback != null)
		{
			mCallback();
			return true;
		}
		if (mTarget == null || method == null) return false;
		ParameterInfo[] infos = mMethod.GetParameters();
		object[] args = new object[infos.Length];
		for (int i = 0; i < args.Length; i++)
			args[i] = ConvertArg(i < mParameters.Length && mParameters[i] != null ? mParameters[i].value : null, infos[i].ParameterType);
		try
		{
			mMethod.Invoke(mMethod.IsStatic ? null : mTarget, args);
		}
		catch (TargetInvocationException e)
		{
			ExceptionDispatchInfo.Capture(e.InnerException).Throw();
		}
		return true;
	}

	public static void Execute(List<EventDelegate> list)
	{
		if (list == null) return;
		foreach (EventDelegate del in list.ToArray())
			if (del != null && del.isValid) del.Execute();
	}

	public static EventDelegate Set(List<EventDelegate> list, Callback callback)
	{
		if (list == null) return null;
		EventDelegate del = new EventDelegate(callback);
		list.Clear();
		list.Add(del);
		return del;
	}

	public static void Set(List<EventDelegate> list, EventDelegate del)
	{
		if (list == null) return;
		list.Clear();
		list.Add(del);
	}

	public static EventDelegate Add(List<EventDelegate> list, Callback callback)
	{
		if (list == null) return null;
		foreach (EventDelegate d in list)
			if (d != null && d.mCallback != null && d.mCallback.Equals(callback)) return d;
		EventDelegate del = new EventDelegate(callback);
		list.Add(del);
		return del;
	}

	public static void Add(List<EventDelegate> list, EventDelegate ev)
	{
		if (list == null || list.Contains(ev)) return;
		list.Add(ev);
	}

	public static bool Remove(List<EventDelegate> list, Callback callback)
	{
		if (list == null) return false;
		// This stub removes every entry whose callback matches, while NGUI's Remove drops only the
		// first match before returning true.
		return list.RemoveAll(d => d != null && d.mCallback != null && d.mCallback.Equals(callback)) > 0;
	}

	static MethodInfo FindMethod(Type type, string name)
	{
		const BindingFlags flags = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		for (Type t = type; t != null; t = t.BaseType)
			foreach (MethodInfo m in t.GetMethods(flags))
				if (m.Name == name) return m;
		return null;
	}

	static object ConvertArg(object value, Type type)
	{
		if (value == null || type.IsInstanceOfType(value)) return value;
		if (type.IsEnum) return Enum.ToObject(type, value);
		if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(type)) return Convert.ChangeType(value, type);
		return value;
	}
}
