/*
 * Calls the one registered Action after each scene that loads in Single mode. A later
 * registerListener replaces the earlier action. The sceneLoaded handler is added in Awake and
 * removed in OnDestroy. Start marks the object to survive scene loads.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;


namespace Uniject.Impl
{
	public class UnityLevelLoadListener : MonoBehaviour, ILevelLoadListener
	{
		private Action listener;

		private bool levelLoadCallbackRegistered;

		public void registerListener( Action action )
		{
			this.listener = action;
		}

		void Awake()
		{
			if(!levelLoadCallbackRegistered)
			{
				SceneManager.sceneLoaded += OnLevelLoaded;
				levelLoadCallbackRegistered = true;
			}
		}

		void OnDestroy()
		{
			if(levelLoadCallbackRegistered)
			{
				SceneManager.sceneLoaded -= OnLevelLoaded;
				levelLoadCallbackRegistered = false;
			}
		}
		
		void Start()
		{
			DontDestroyOnLoad(this.gameObject);
		}

		void OnLevelLoaded( Scene scene, LoadSceneMode loadSceneMode )
		{
			// Additive loads are ignored, so the callback fires only when a scene load replaces
			// the open scenes.
			if( loadSceneMode != LoadSceneMode.Single )
			{
				return;
			}

			// Copies the action to a local before the null check and the call.
			var localListener = listener;
			if (localListener != null)
			{
				localListener();
			}
		}
	}
}
