/*
 * Links this button by key navigation to the first entry of a list, both ways. setOnDown pairs it
 * vertically with the first child of the UITable inside the enclosing CodexPopup. setOnRight pairs
 * it horizontally with the first grandchild of the object tagged "test".
 */
using UnityEngine;

public class CategoryButtonGamepad : MonoBehaviour {
    private GameObject firstChild;

	public CategoryButtonGamepad () {
	}

    public void setOnDown() 
    {
        firstChild = base.gameObject.GetComponentInParent<CodexPopup>().gameObject.GetComponentInChildren<UITable>().gameObject.transform.GetChild(0).gameObject;

        firstChild.GetComponent<UIKeyNavigation>().onUp = this.gameObject;

        this.gameObject.GetComponent<UIKeyNavigation>().onDown = firstChild;
    }

    public void setOnRight() 
    {
        firstChild = GameObject.FindGameObjectWithTag("test").transform.GetChild(0).gameObject.transform.GetChild(0).gameObject;

        firstChild.GetComponent<UIKeyNavigation>().onLeft = this.gameObject;

        this.gameObject.GetComponent<UIKeyNavigation>().onRight = firstChild;
    }
}
