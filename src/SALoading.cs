/*
 * Temporary object that, the first time it runs, registers every UI prefab under Resources
 * UI/Prefabs with GUIManager and steps GUIManager's loading one frame at a time. It then sets the
 * static init flag and destroys itself; instances created after that destroy themselves at once.
 */
using System.Collections;

using UnityEngine;

public class SALoading : MonoBehaviour {
	public static bool init = false;

	#region UnityCallback

	void Awake() {
		// Keeps the loader alive across scene changes until loading finishes.
		DontDestroyOnLoad(this);
	}

	IEnumerator Start() {
		yield return StartCoroutine(OnLoading());
	}

	#endregion

	IEnumerator OnLoading() {
		if (false == init) {
			const string strPath = "UI/Prefabs";
			Object[] objUI = Resources.LoadAll(strPath);
			for (int i = 0; i < objUI.Length; i++) {
				GSingletonMono<GUIManager>.Inst.AddObject(strPath, objUI[i].name);
			}

			yield return null;

			// LoadObject returning true means more objects remain, so the loop waits a frame and
			// calls it again.
			while (true == GSingletonMono<GUIManager>.Inst.LoadObject()) {
				yield return null;
			}

			if (SAConfig.DEV) {
				// In DEV builds, error logs go to the debug log UI.
				GSingletonMono<GUnityLogCallback>.Inst.callbackLog = GSingletonMono<GUIManager>.Inst.Get<SAUIDebugLog>().OnErrorCB;
			}

			GGC.gc();

			init = true;
		}
		
		Destroy(this.gameObject);
	}

	#region Static

	public static SALoading Create() {
		GameObject loading = new GameObject("SALoading");
		return loading.AddComponent<SALoading>();
	}
	#endregion
}
