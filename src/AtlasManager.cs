/*
 * Keeps one persistent set of texture atlases, at most one per AtlasType, and makes texture
 * loading into each atlas wait its turn. The Create… overloads store a requested cell size in the
 * shared point field and then call Create, which builds the atlas subclass for that type from that
 * size. The AddTex… and Del… coroutines turn a single name into a one-element list and forward to
 * AddTexture or DelTexture. Those look the atlas up through the typed properties and run the
 * atlas's own coroutine. A per-type flag in adTexBit makes a second add for the same type wait
 * until the first finishes, and loading certain scenes or quitting destroys every atlas.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AtlasManager : SingletonMonoBehaviour<AtlasManager> {
    /// <summary>
    /// Each accessor looks its type up in the atlas dictionary and yields null when that type has
    /// not been created. The `as` casts below also yield null if the stored object is not that
    /// subclass.
    /// </summary>
    public CardAtlas blankAtlas { get { return GetCardAtlas(AtlasType.BlankCardAtlas); } }
    public CardAtlas cardAtlas { get { return GetCardAtlas(AtlasType.CardAtlas); } }
    public ItemAtlas itemAtlas { get { return GetCardAtlas(AtlasType.ItemAtlas) as ItemAtlas; } }
    public JewelAtlas jewelAtlas { get { return GetCardAtlas(AtlasType.JewelAtlas) as JewelAtlas; } }
    public MaterialAtlas materialAtlas { get { return GetCardAtlas(AtlasType.MaterialAtlas) as MaterialAtlas; } }
    public LoginBonusAtlas loginBonusAtlas { get { return GetCardAtlas(AtlasType.LoginBonusAtlas) as LoginBonusAtlas; } }

    /// <summary>
    /// Scratch size shared between a Create… overload and Create; it only holds the intended size
    /// right after Set.
    /// </summary>
    public struct Point {
        public int width { get; set; }
        public int height { get; set; }

        public void Set(int _width, int _height) {
            width = _width;
            height = _height;
        }
    }
    
    public enum AtlasType {
        None,
        CardAtlas,
        ItemAtlas,
        MaterialAtlas,
        JewelAtlas,
        LoginBonusAtlas,
        BlankCardAtlas,

        Max,
    }

    /// <summary>
    /// Powers of two, one per atlas type, so each type owns a separate flag inside the single uint
    /// adTexBit; for example ItemAtlas and JewelAtlas flagged together give 2 | 8 = 10.
    /// </summary>
    public enum AddTextureBit : uint {
        None = 0,

        CardAtlas = 1,
        ItemAtlas = 2,
        MaterialAtlas = 4,
        JewelAtlas = 8,
        LoginBonusAtlas = 16,
        BlankCardAtlas = 32,

        Max = 33,
    }
    
    /// <summary>
    /// Holds the per-type add-in-progress flags. AddTexture sets a type's flag and clears it when
    /// done, and the delete and destroy paths also clear it.
    /// </summary>
    uint adTexBit = 0;

    /// <summary>
    /// Allocated in Awake only on the instance that became the singleton, so every member that
    /// touches it relies on that Awake having run.
    /// </summary>
    private Dictionary<AtlasType, CardAtlas> atlas;
	/// <summary>
	/// Read by Create; each sized overload sets it immediately before the call.
	/// </summary>
	private Point point = new Point();
    static Dictionary<string, int> asq;

	/// <summary>
	/// The singleton state is read before base.Awake so that afterwards the code can tell whether
	/// this very call made the instance. Only then is the object kept across scene loads and the
	/// dictionary allocated, so a later duplicate gets neither.
	/// </summary>
	void Awake() {
		bool isInstance = SingletonMonoBehaviour<AtlasManager>.isInstance;
		base.Awake ();
		if (!isInstance && SingletonMonoBehaviour<AtlasManager>.isInstance) {
			DontDestroyOnLoad (this);
			atlas = new Dictionary<AtlasType, CardAtlas> ();
		}
	}

    public bool IsCreateAtlas(AtlasType _atlasType) {
        return atlas.ContainsKey(_atlasType);
    }

	/// <summary>
	/// The parameterless and name-only overloads fill in defaults down to the sized one:
	/// CreateCardAtlas() becomes CreateCardAtlas("CardAtlas", 205, 256), which stores 205x256 in
	/// point and builds a CardAtlas of that cell size.
	/// </summary>
	public void CreateCardAtlas() {
		CreateCardAtlas ("CardAtlas");
	}

	public void CreateCardAtlas(string _name) {
		CreateCardAtlas (_name, 205, 256);
	}

	public void CreateCardAtlas(string _name, int _width, int _height) {
		point.Set (_width, _height);
		Create (AtlasType.CardAtlas, _name);
	}

	public void CreateItemAtlas() {
		CreateItemAtlas ("ItemAtlas");
	}

	public void CreateItemAtlas(string _name) {
		CreateItemAtlas (_name, 96, 96);
    }

	public void CreateItemAtlas(string _name, int _width, int _height) {
		point.Set (_width, _height);
		Create (AtlasType.ItemAtlas, _name);
	}

	public void CreateJewelAtlas() {
		CreateJewelAtlas ("JewelAtlas");
	}

	public void CreateJewelAtlas(string _name) {
		CreateJewelAtlas (_name, 64, 64);
	}

	public void CreateJewelAtlas(string _name, int _width, int _height) {
		point.Set (_width, _height);
		Create (AtlasType.JewelAtlas, _name);
	}

	public void CreateLoginBonusAtlas() {
		CreateLoginBonusAtlas ("LoginBonusAtlas");
	}

	public void CreateLoginBonusAtlas(string _name) {
		CreateLoginBonusAtlas (_name, 96, 96);
	}

	public void CreateLoginBonusAtlas(string _name, int _width, int _height) {
		point.Set (_width, _height);
		Create (AtlasType.LoginBonusAtlas, _name);
	}

    public void CreateMaterialAtlas() {
        CreateMaterialAtlas("MaterialAtlas");
    }

    public void CreateMaterialAtlas(string _name) {
        CreateMaterialAtlas(_name, 96, 96);
    }

    public void CreateMaterialAtlas(string _name, int _width, int _height) {
        point.Set(_width, _height);
        Create(AtlasType.MaterialAtlas, _name);
    }

    /// <summary>
    /// Has no name or size overloads; it always builds a 123x154 CardAtlas stored under
    /// BlankCardAtlas.
    /// </summary>
    public void CreateBlankCardAtlas() {
        point.Set(123, 154);
        Create(AtlasType.BlankCardAtlas, "BlankCardAtlas");
    }

    /// <summary>
    /// Calling this directly uses whatever size point last held. If the type already exists the
    /// call does nothing, so a second request with a different name or size keeps the first atlas.
    /// None and Max match no case and add nothing.
    /// </summary>
    public void Create(AtlasType _atlasType, string _name) {
        if (atlas.ContainsKey(_atlasType)) return;
        switch(_atlasType) {
            case AtlasType.CardAtlas:
                CardAtlas ca = new CardAtlas(_name, point.width, point.height, 1);
                atlas.Add(_atlasType, ca);
                break;

            case AtlasType.ItemAtlas:
                ItemAtlas ia = new ItemAtlas(_name, point.width, point.height, 1);
                atlas.Add(_atlasType, ia);
                break;

            case AtlasType.JewelAtlas:
                JewelAtlas ja = new JewelAtlas(_name, point.width, point.height, 1);
                atlas.Add(_atlasType, ja);
                break;

            case AtlasType.LoginBonusAtlas:
                LoginBonusAtlas la = new LoginBonusAtlas(_name, point.width, point.height, 1);
                atlas.Add(_atlasType, la);
                break;

            case AtlasType.MaterialAtlas:
                MaterialAtlas ma = new MaterialAtlas(_name, point.width, point.height, 1);
                atlas.Add(_atlasType, ma);
                break;

            case AtlasType.BlankCardAtlas:
                CardAtlas ba = new CardAtlas(_name, point.width, point.height, 1);
                atlas.Add(_atlasType, ba);
                break;
        }
    }

	/// <summary>
	/// GetValue returns null rather than throwing when the type is missing, which is what lets the
	/// properties report an uncreated atlas as null.
	/// </summary>
	private CardAtlas GetCardAtlas(AtlasType _atlasType) {
        return atlas.GetValue(_atlasType);
    }


	/// <summary>
	/// The single-name overloads wrap the name in a one-element list, so both forms go through the
	/// same AddTexture path. Callers yield on the returned coroutine to wait for loading.
	/// </summary>
	public IEnumerator AddTexCardAtlas(string _name) {
        yield return StartCoroutine(AddTexture(AtlasType.CardAtlas, _name.ConvertList()));
    }

	public IEnumerator AddTexCardAtlas(List<string> _nameList) {
        yield return StartCoroutine(AddTexture(AtlasType.CardAtlas, _nameList));
    }

	public IEnumerator AddTexBlankCardAtlas(string _name) {
		yield return StartCoroutine(AddTexture(AtlasType.BlankCardAtlas, _name.ConvertList()));
	}

	public IEnumerator AddTexBlankCardAtlas(List<string> _nameList) {
		yield return StartCoroutine(AddTexture(AtlasType.BlankCardAtlas, _nameList));
	}

	public IEnumerator AddTexItemAtlas(string _name) {
        yield return StartCoroutine(AddTexture(AtlasType.ItemAtlas, _name.ConvertList()));
    }

	public IEnumerator AddTexItemAtlas(List<string> _nameList) {
        yield return StartCoroutine(AddTexture(AtlasType.ItemAtlas, _nameList));
    }

	public IEnumerator AddTexJewelAtlas(string _name) {
        yield return StartCoroutine(AddTexture(AtlasType.JewelAtlas, _name.ConvertList()));
    }

	public IEnumerator AddTexJewelAtlas(List<string> _nameList) {
        yield return StartCoroutine(AddTexture(AtlasType.JewelAtlas, _nameList));
    }

    /// <summary>
    /// The only add that passes a code dictionary through; every other atlas type receives null for
    /// it.
    /// </summary>
    public IEnumerator AddTexLoginBonusAtlas(List<string> _nameList, Dictionary<string, uint> _codeDictionary) {
        yield return StartCoroutine(AddTexture(AtlasType.LoginBonusAtlas, _nameList, _codeDictionary));
    }

	public IEnumerator AddTexMaterialAtlas(string _name) {
        yield return StartCoroutine(AddTexture(AtlasType.MaterialAtlas, _name.ConvertList()));
    }

	public IEnumerator AddTexMaterialAtlas(List<string> _nameList) {
        yield return StartCoroutine(AddTexture(AtlasType.MaterialAtlas, _nameList));
    }


    /// <summary>
    /// Example: two AddTexItemAtlas calls start in the same frame. The first finds flag 2 clear and
    /// sets it, and the second keeps yielding a frame until the first's item load ends and the flag
    /// is cleared. Different types use different flags and can load side by side.
    /// </summary>
    private IEnumerator AddTexture(AtlasType _atlasType, List<string> _nameList, Dictionary<string, uint> _codeDictionary = null) {
        var targetBit = (uint)GetTextureBit(_atlasType);
        while (Util.IsBit(adTexBit, targetBit)) {
            yield return null;
        }
        // No yield lies between the last check and this set, so no other coroutine on the main
        // thread can claim the same flag in between.
        Util.SetBit(ref adTexBit, targetBit);

        switch(_atlasType) {
            case AtlasType.BlankCardAtlas:
                // A missing atlas is skipped and the flag is still cleared below, so adding to an
                // uncreated type simply completes.
                if (blankAtlas != null) {
                    yield return StartCoroutine(blankAtlas.AddTexture(_nameList, null));
                }
                break;

			case AtlasType.CardAtlas:
                if (cardAtlas != null) {
                    yield return StartCoroutine(cardAtlas.AddTexture(_nameList, null));
                }
                break;

            case AtlasType.ItemAtlas:
                if (itemAtlas != null) {
                    yield return StartCoroutine(itemAtlas.AddTexture(_nameList, null));
                }
                break;
                
            case AtlasType.JewelAtlas:
                if (jewelAtlas != null) {
                    yield return StartCoroutine(jewelAtlas.AddTexture(_nameList, null));
                }
                break;

            case AtlasType.LoginBonusAtlas:
                if (loginBonusAtlas != null) {
                    yield return StartCoroutine(loginBonusAtlas.AddTexture(_nameList, _codeDictionary));
                }
                break;

            case AtlasType.MaterialAtlas:
                if (materialAtlas != null) {
                    yield return StartCoroutine(materialAtlas.AddTexture(_nameList, null));
                }
                break;
        }

        // Clearing the flag here releases the next waiter for this type.
        Util.ResetBit(ref adTexBit, targetBit);
    }


	public IEnumerator DelBlankCardTex(string _name) {
		yield return StartCoroutine(DelTexture(AtlasType.BlankCardAtlas, _name.ConvertList()));
	}

	public IEnumerator DelBlankCardTex(List<string> _nameList) {
		yield return StartCoroutine(DelTexture(AtlasType.BlankCardAtlas, _nameList));
	}

    public IEnumerator DelCardTex(string _name) {
        yield return StartCoroutine(DelTexture(AtlasType.CardAtlas, _name.ConvertList()));
    }

    public IEnumerator DelCardTex(List<string> _nameList) {
        yield return StartCoroutine(DelTexture(AtlasType.CardAtlas, _nameList));
    }

    public IEnumerator DelItemTex(string _name) {
        yield return StartCoroutine(DelTexture(AtlasType.ItemAtlas, _name.ConvertList()));
    }

    public IEnumerator DelItemTex(List<string> _nameList) {
        yield return StartCoroutine(DelTexture(AtlasType.ItemAtlas, _nameList));
    }
    
    public IEnumerator DelJewelTex(string _name) {
        yield return StartCoroutine(DelTexture(AtlasType.JewelAtlas, _name.ConvertList()));
    }

    public IEnumerator DelJewelTex(List<string> _nameList) {
        yield return StartCoroutine(DelTexture(AtlasType.JewelAtlas, _nameList));
    }
    
    public IEnumerator DelLoginBonusTex(string _name) {
        yield return StartCoroutine(DelTexture(AtlasType.LoginBonusAtlas, _name.ConvertList()));
    }

    public IEnumerator DelLoginBonusTex(List<string> _nameList) {
        yield return StartCoroutine(DelTexture(AtlasType.LoginBonusAtlas, _nameList));
    }
    
    public IEnumerator DelMaterialTex(string _name) {
        yield return StartCoroutine(DelTexture(AtlasType.MaterialAtlas, _name.ConvertList()));
    }

    public IEnumerator DelMaterialTex(List<string> _nameList) {
        yield return StartCoroutine(DelTexture(AtlasType.MaterialAtlas, _nameList));
    }


    /// <summary>
    /// Runs without waiting on the add flag. Afterwards it clears that type's flag whether or not
    /// an add is still in progress.
    /// </summary>
    private IEnumerator DelTexture(AtlasType _atlasType, List<string> _nameList) {
        switch(_atlasType) {
            case AtlasType.BlankCardAtlas:
                if (blankAtlas != null) {
                    yield return StartCoroutine(blankAtlas.DelTexture(_nameList));
                }
                break;

            case AtlasType.CardAtlas:
                if (cardAtlas != null) {
                    yield return StartCoroutine(cardAtlas.DelTexture(_nameList));
                }
                break;

            case AtlasType.ItemAtlas:
                if (itemAtlas != null) {
                    yield return StartCoroutine(itemAtlas.DelTexture(_nameList));
                }
                break;

            case AtlasType.JewelAtlas:
                if (jewelAtlas != null) {
                    yield return StartCoroutine(jewelAtlas.DelTexture(_nameList));
                }
                break;

            case AtlasType.LoginBonusAtlas:
                if (loginBonusAtlas != null) {
                    yield return StartCoroutine(loginBonusAtlas.DelTexture(_nameList));
                }
                break;

            case AtlasType.MaterialAtlas:
                if (materialAtlas != null) {
                    yield return StartCoroutine(materialAtlas.DelTexture(_nameList));
                }
                break;
        }

		var targetBit = (uint)GetTextureBit(_atlasType);
		Util.ResetBit(ref adTexBit, targetBit);
    }


    /// <summary>
    /// None and Max map to AddTextureBit.None, which is zero.
    /// </summary>
    private AddTextureBit GetTextureBit(AtlasType _atlasType) {
        switch(_atlasType) {
            case AtlasType.BlankCardAtlas: return AddTextureBit.BlankCardAtlas;
            case AtlasType.CardAtlas: return AddTextureBit.CardAtlas;
            case AtlasType.ItemAtlas: return AddTextureBit.ItemAtlas;
            case AtlasType.JewelAtlas: return AddTextureBit.JewelAtlas;
            case AtlasType.LoginBonusAtlas: return AddTextureBit.LoginBonusAtlas;
            case AtlasType.MaterialAtlas: return AddTextureBit.MaterialAtlas;
        }
        return AddTextureBit.None;
    }

    /// <summary>
    /// The flag is cleared first so a coroutine waiting to add to this type can go ahead; it will
    /// then find no atlas and finish without loading.
    /// </summary>
    public void DestroyAtlas(AtlasType _atlasType) {
        if (!atlas.ContainsKey(_atlasType)) return;

        var targetBit = (uint)GetTextureBit(_atlasType);
        Util.ResetBit(ref adTexBit, targetBit);

        atlas[_atlasType].Destroy();
        atlas[_atlasType] = null;
        atlas.Remove(_atlasType);
        atlas.DrawDataWithString();
    }

    /// <summary>
    /// _isAppQuit only skips the DrawDataWithString call; flags are reset and atlases destroyed in
    /// both cases. Null entries are skipped before Destroy, and the dictionary is then emptied so
    /// every type can be created again.
    /// </summary>
    public void DestroyAllAtlas(bool _isAppQuit = false) {
        if (!_isAppQuit) {
			atlas.DrawDataWithString();
        }
        adTexBit = 0;
		foreach (var a in atlas.Values) {
			if (a == null) continue;
            a.Destroy();
        }

        atlas.Clear();
    }

    /// <summary>
    /// Unity calls this after a scene loads, and the loaded scene's name decides whether the
    /// atlases survive.
    /// </summary>
    void OnLevelWasLoaded(int level) {
        CheckAtlas(App.loadedLevelName);
    }

    /// <summary>
    /// Only MenuMypage and Battle drop every atlas; any other scene name keeps them.
    /// </summary>
    public void CheckAtlas(string _sceneName) {
        switch(_sceneName) {
            case "MenuMypage":
                DestroyAllAtlas();
                break;

            case "Battle":
                DestroyAllAtlas();
                break;
        }
    }
    
    /// <summary>
    /// Passes true so the quit path skips the DrawDataWithString call.
    /// </summary>
    void OnApplicationQuit() {
        DestroyAllAtlas(true);
    }
}

public static class AtlasManagerEx {
	/// <summary>
	/// The class constraint lets a missing key return null instead of raising a
	/// KeyNotFoundException.
	/// </summary>
	public static TValue GetValue<TKey, TValue>(this Dictionary<TKey, TValue> _dic, TKey _key) where TValue : class {
		if (_dic.ContainsKey(_key)) {
			return _dic[_key];
		}
		return null;
	}

    public static void DrawDataWithString<TKey, TValue>(this Dictionary<TKey, TValue> _dic) where TValue : class {
    }

    /// <summary>
    /// Gives single-name callers the list form that the add and delete paths take.
    /// </summary>
    public static List<string> ConvertList(this string _s) {
        return new List<string> { _s };
    }
}
