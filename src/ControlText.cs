/*
 * Text display that polls getStringValue each Update_This and rewrites each object
 * findWithNameDeepSet finds under the name txt, only when the value changes; subclasses supply the
 * value.
 */
using UnityEngine;

public class ControlText : TouchObject 
{
	string stringValue;
	
	void Start () 
	{
		Redraw();
	}
	
	protected override void Update_This ()
	{
		string newValue = getStringValue();
		
		if(stringValue != newValue)
		{
			stringValue = newValue;
			Redraw();
		}
	}
	
	void Redraw()
	{
		SetText("txt", stringValue);
	}
	
	protected void SetText(string txtName, string str)
	{
		GameObject[] txtobjs = findWithNameDeepSet(txtName);
		
		// Null or empty strings leave the existing text unchanged, so the null from Start's first
		// Redraw draws nothing.
		if(str != null && str.Length > 0)
		{
			for(int i=0; i<txtobjs.Length; i++)
			{
				ObjectText txt = txtobjs[i].GetComponent<ObjectText>();
				txt.setTextAll(str);		
				txt.redraw();
			}
		}
	}
	
	protected virtual string getStringValue()
	{
		return null;
	}
}
