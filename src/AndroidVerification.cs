/*
 * Unity component exposing one inspector-assignable TextAsset field, ServiceBinder.
 */
using UnityEngine;

public class AndroidVerification : MonoBehaviour
{
	public TextAsset ServiceBinder;
	
}
