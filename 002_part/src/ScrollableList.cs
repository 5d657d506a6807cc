/*
 * Fills this container with itemCount copies of a prefab laid out in columnCount columns. Each
 * item is scaled to column width and keeps the prefab's aspect ratio, and the container's vertical
 * offsets are set so all rows fit, centered on its anchor.
 */
using UnityEngine;

public class ScrollableList : MonoBehaviour
{
	public GameObject itemPrefab;
	public int itemCount = 10;
	public int columnCount = 1;
	
	// Use this for initialization
	void Start ()
	{
		RectTransform rowRectTransform = itemPrefab.GetComponent<RectTransform>();
		RectTransform containerRectTransform = gameObject.GetComponent<RectTransform>();
		
		float width = containerRectTransform.rect.width / columnCount;
		float ratio = width / rowRectTransform.rect.width;
		float height = rowRectTransform.rect.height * ratio;
		// Rounds up: 10 items in 3 columns give 3 full rows plus 1 partial row, so 4.
		int rowCount = itemCount / columnCount;
		if(itemCount % columnCount > 0)
			rowCount++;
		
		float scrollHeight = height * rowCount;
		containerRectTransform.offsetMin = new Vector2(containerRectTransform.offsetMin.x, -scrollHeight / 2);
		containerRectTransform.offsetMax = new Vector2(containerRectTransform.offsetMax.x, scrollHeight / 2);
		
		int j = 0;
		for(int i = 0; i < itemCount; ++i)
		{
			// j goes up at the start of each row, so the first row is 1. With height 50, the first
			// item's bottom edge is 50 below the container top.
			if(i % columnCount == 0)
				j++;
			
			GameObject newItem = Instantiate(itemPrefab) as GameObject;
			newItem.name = gameObject.name + " item at (" + i + "," + j + ")";
			
			newItem.transform.parent = gameObject.transform;
			RectTransform rectTransform = newItem.GetComponent<RectTransform>();
			
			// The item's bottom-left corner is placed first, and its top-right corner is then set
			// one cell width and height away from it.
			float x = -containerRectTransform.rect.width / 2 + width * (i % columnCount);
			float y = containerRectTransform.rect.height / 2 - height * j;
			rectTransform.offsetMin = new Vector2(x, y);
			x = rectTransform.offsetMin.x + width;
			y = rectTransform.offsetMin.y + height;
			rectTransform.offsetMax = new Vector2(x, y);
		}
	}
}
