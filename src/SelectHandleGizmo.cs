/*
 * Draws an editor gizmo at the object's position in handleColor, shaped by handleType;
 * handleRadius is the sphere radius or half the cube's edge length.
 */
using UnityEngine;

public class SelectHandleGizmo : MonoBehaviour 
{
	public enum HandleType
	{
		Cube, Sphere, WireCube, WireSphere
	}
	
	public Color handleColor = Color.yellow;
	public float handleRadius = 0.5f;
	public HandleType handleType = HandleType.Sphere;
	public bool drawSelectionHandle = true;
    
    public void OnDrawGizmos() 
    {
    	Gizmos.color = handleColor;
    	
    	if(handleType == HandleType.Sphere) {
    		Gizmos.DrawSphere(transform.position, handleRadius);
    	} else if(handleType == HandleType.Cube) {
    		Gizmos.DrawCube(transform.position, new Vector3(handleRadius * 2, handleRadius * 2, handleRadius * 2));
    	} else if(handleType == HandleType.WireSphere) {
    		// Wire shapes get a solid inner marker a quarter of their size when
    		// drawSelectionHandle is set; for example, a 0.5 radius gives a solid 0.125 sphere
    		// inside the wire one. Solid shapes ignore the flag.
    		if(drawSelectionHandle) {
    			Gizmos.DrawSphere(transform.position, handleRadius * 0.25f);
    		}
    		Gizmos.DrawWireSphere(transform.position, handleRadius);
    	} else if(handleType == HandleType.WireCube) {
    		if(drawSelectionHandle) {
    			Gizmos.DrawCube(transform.position, new Vector3(handleRadius * 2 * 0.25f, handleRadius * 2 * 0.25f, handleRadius * 2 * 0.25f));
    		}
    		Gizmos.DrawWireCube(transform.position, new Vector3(handleRadius * 2, handleRadius * 2, handleRadius * 2));
    	}
    }
}
