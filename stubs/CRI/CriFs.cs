// Stand-in for CRI File System (CriFsBinder, CriFsRequest, CriFsBindRequest, CriFsUtility): plain; a bind finishes at once without error.
using System;
using System.Collections;
using UnityEngine;

public class CriFsBinder : IDisposable
{
	private static uint nextId = 1;
	internal readonly uint id;

	public CriFsBinder() { id = nextId++; }

	public static void Unbind(uint bindId) { }

	public void Dispose() { }
}

public class CriFsRequest
{
	public string error { get; set; }
	public bool isDone { get; protected set; } = true;

	// A finished wait: the coroutine ends at once.
	public YieldInstruction WaitForDone(MonoBehaviour mb)
	{
		if (mb == null) return null;
		return mb.StartCoroutine(Done());
	}

	private static IEnumerator Done() { yield break; }
}

public class CriFsBindRequest : CriFsRequest
{
	public uint bindId { get; private set; }

	internal CriFsBindRequest(CriFsBinder binder, string path)
	{
		bindId = binder != null ? binder.id : 0u;
		error = null;
		isDone = true;
	}
}

public static class CriFsUtility
{
	public static CriFsBindRequest BindCpk(CriFsBinder targetBinder, string srcPath)
	{
		return new CriFsBindRequest(targetBinder, srcPath);
	}
}
