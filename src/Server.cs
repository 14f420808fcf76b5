/*
 * Sends HTTP requests one at a time for each Server object. Request stores its arguments in a
 * server_req, puts it on the queue of the shared instance or of a new hidden object, and starts
 * reqCoroutine if that is not yet running. The coroutine sends the request at the head of the
 * queue, watches for stalls, runs the callbacks, and removes the request only when it succeeds or
 * stops retrying. Once the queue is empty the object unregisters itself and destroys its
 * GameObject. WebParameterAdd separately builds a signed, encrypted query string.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Server : MonoBehaviour
{
	class server_req {
		public System.Action<uint> end;
		public System.Action<WWW> onSuccess;
		public System.Action<WWW> inprogress;
		public System.Func<string, IEnumerator> onFailed;
		public string url;
		public Hashtable hash;
		public bool retry;
		public uint procCode;
	}

	private Queue<server_req> mReqList;

	private Coroutine mReqC;

	void Awake()
	{
		mReqList = new Queue<server_req>();
		mReqC = null;
		DontDestroyOnLoad(gameObject);
	}

	private readonly float timeout_time = 15f;

	IEnumerator reqCoroutine()
	{
		while(true)
		{
			// An empty queue ends this object. The shared instance clears sInstance so the next
			// singleton Request creates a new one, and other objects leave sServerList so
			// requestNum stops counting them.
			if(mReqList.Count == 0)
			{
				if(this == sInstance){
					sInstance = null;
				}else{
					sServerList.Remove(this);
				}
				Destroy(gameObject);
				yield break;
			}

			// Peek rather than Dequeue keeps the request counted in requestNum while it is in
			// flight and through any retries.
			server_req sreq = mReqList.Peek();

			bool retryRequest;
			do
			{
				retryRequest = false;

				bool first= true;
				string url  = sreq.url;
				WWW www = null;
				string md5 = string.Empty;

				// Each parameter becomes a form field, and its value is appended to md5 in
				// enumeration order. For example, the values "1" and "abc" give "1abc" followed by
				// sUseHash, and the digest of that string is sent as field h.
				if( 0 < sreq.hash.Count ){
					WWWForm form = new WWWForm();

					foreach(System.Collections.DictionaryEntry kv in sreq.hash){
						form.AddField(kv.Key.ToString(), kv.Value.ToString());
						url += (first ? "?" : "&") + kv.Key.ToString() + "=" + kv.Value.ToString();
						md5 +=kv.Value.ToString();
						first= false;
					}

					md5 += sUseHash;

					form.AddField("h", Util.GetMD5Hash(md5));
					www = new WWW(sreq.url, form);
				}else{
					www = new WWW(sreq.url);
				}

				// The timer adds deltaTime only while neither download nor upload progress
				// changes. Any change resets it and reports progress. After more than 15 seconds
				// with no change, the WWW is disposed and the request fails with the default
				// message.
				float stockV = 0;
				float stockU = 0;
				float stockCount = 0;

				while (!www.isDone) {
					if(stockV == www.progress
					   && stockU == www.uploadProgress){
						stockCount += Time.deltaTime;
						if(stockCount > timeout_time){
							www.Dispose();
							www = null;
							break;
						}
					}else{
						stockCount = 0;
						stockV = www.progress;
						stockU = www.uploadProgress;

						if(null != sreq.inprogress){
							sreq.inprogress(www);
						}
					}
					yield return null;
				}

				string errmsg = "Network error.";
				if (null != www && !string.IsNullOrEmpty(www.error))
				{
					errmsg = www.error;
					www.Dispose();
					www = null;
				}

				if(null == www)
				{
					if(null != sreq.onFailed)
					{
						// The failure coroutine is awaited before any retry, so it can delay or
						// prompt. With retry set, the same request is sent again with no limit on
						// attempts.
						yield return StartCoroutine(sreq.onFailed(errmsg));
					}
					if(sreq.retry){
						retryRequest = true;
					}else{
						OnEnd(sreq);
					}
				}else{
					// end runs before onSuccess, and the WWW is disposed as soon as onSuccess
					// returns, so onSuccess must read its data synchronously.
					OnEnd(sreq);
					if(null != sreq.onSuccess)
					{
						sreq.onSuccess(www);
					}
					www.Dispose();
				}
			} while(retryRequest);

			mReqList.Dequeue();
		}
	}

	static void OnEnd(server_req sreq){
		if(null != sreq.end){
			sreq.end(sreq.procCode);
		}
	}

	static private string sWebHash = "YOUR_WEB_HASH";

	static Server sInstance = null;

	static List<Server> sServerList = new List<Server>();
	static string sUseHash = string.Empty;

	public static int requestNum
	{
		get {
			// Counts queued requests, including the one in flight at each queue head, across the
			// shared instance and all non-singleton objects.
			int ret = (null == sInstance) ? 0 : sInstance.mReqList.Count;
			int servCount= 0;
			foreach (Server ws in sServerList)
	        {
				servCount+= ws.mReqList.Count;
			}

			return ret+servCount;
		}
	}

	public static void Request(string url, Hashtable hash, System.Action<uint> end, System.Action<WWW> success, System.Func<string, IEnumerator> failed, bool retry, uint procCode, bool singleton = true, string name = "")
	{
		Request(url, hash, end, success, null, failed, retry, procCode, singleton, name);
	}


	public static void Request(string url, Hashtable hash, System.Action<uint> end, System.Action<WWW> success, System.Action<WWW> inprogress, System.Func<string, IEnumerator> failed, bool retry, uint procCode, bool singleton = true, string name = "")
	{
		Server ws = null;

		// Singleton requests share one object and run strictly in order. Otherwise each call gets
		// its own hidden object, which runs alongside the others.
		if(singleton){
			if(null == sInstance){
				GameObject o = new GameObject("Server");
				sInstance = o.AddComponent<Server>();
			}
			ws = sInstance;
		}else{
			GameObject o = new GameObject("Server_"+name);
			ws = o.AddComponent<Server>();
			o.hideFlags = HideFlags.HideInHierarchy;
			sServerList.Add(ws);
		}

		server_req sreq = new server_req();
		sreq.url = url;
		// A null table becomes an empty one, so the request is sent without a form or an h field.
		sreq.hash = null!=hash ? hash:new Hashtable();
		sreq.end = end;
		sreq.onSuccess = success;
		sreq.inprogress = inprogress;
		sreq.onFailed = failed;
		sreq.retry = retry;
		sreq.procCode = procCode;
		ws.mReqList.Enqueue(sreq);
		// The coroutine is started only once, and later calls just enqueue.
		if(null == ws.mReqC){
			ws.mReqC = ws.StartCoroutine(ws.reqCoroutine());
		}
	}

	public static void SetHash(string hashStr){
		sUseHash = hashStr;
	}

	public static string WebParameterAdd (string path, Hashtable hash)
	{
		// Changes the caller's table: it adds the login fields when a user id is set, and always
		// adds the device code. Keys and values are joined with &, and h is set to the MD5 of all
		// values plus sWebHash. & and = are then replaced with Util's escape strings, the result
		// is encrypted, and path plus "?p=" plus the result is returned. The query and the digest
		// share one Hashtable enumeration, whose order is not defined.
		if (Global.user.id != 0) {
			hash["usr_user_id"] = Global.user.id;
			hash["ulh"] = Global.user.loginHash;
		}
		hash ["device_cd"] = Configuration.deviceCd;

		string parameters = string.Empty;
		bool first = true;
		string md5base = string.Empty;

		foreach (System.Collections.DictionaryEntry kv in hash) {
			parameters += (first ? string.Empty : "&") + kv.Key.ToString () + "=" + kv.Value.ToString ();
			md5base += kv.Value.ToString ();
			first = false;
		}

		parameters += (first ? string.Empty : "&") + "h=" + Util.GetMD5Hash (md5base + sWebHash);

		parameters = parameters.Replace("&", Util.ESCAPE_AND).Replace("=", Util.ESCAPE_EQUALS);

		string request = "?p=" + Util.EncryptAES (parameters);

		return path + request;
	}
}
