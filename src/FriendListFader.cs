/*
 * Swaps two fade sprites' draw depths so the chosen one renders on top, 5 over 3.
 */
using UnityEngine;

public class FriendListFader : MonoBehaviour {
	
	public UISprite addFriendsFade;
	public UISprite myFriendsFade;
	
	public void FadeAddFriends(){
		addFriendsFade.depth = 5;
		myFriendsFade.depth = 3;
	}
	
	public void FadeMyFriends(){
		addFriendsFade.depth = 3;
		myFriendsFade.depth = 5;
	}
}
