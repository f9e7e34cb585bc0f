/*
 * Gives each subclass T one shared instance, found by a lazy scene search. Awake destroys any
 * component of T that is not that instance, then runs AfterAwake.
 */
using UnityEngine;

namespace VelteVia {
	public class SingletonMonoBehaviour<T> : MonoBehaviour where T : MonoBehaviour
	{
		static T instance;

		public static T Instance { get {
			if (instance == null) {
				instance = FindObjectOfType(typeof(T)) as T;
			}
			return instance;
		}}

		protected void Awake() {
			CheckInstance();
			AfterAwake();
		}

		protected virtual void AfterAwake() {}

		protected bool CheckInstance() {
			if (this == Instance) { return true; }
			DestroyImmediate(this);
			return false;
		}
	}
}
