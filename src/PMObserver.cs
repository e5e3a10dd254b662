/*
 * Base MonoBehaviour for views bound to model data. Each instance registers with the model manager
 * singleton when it is constructed, gets notify calls carrying the updated key, and reads or
 * writes the value at its bind_data path.
 */
using UnityEngine;

public class PMObserver : MonoBehaviour 
{
	public string bind_model = string.Empty;
	public string bind_data = string.Empty;
	
	public PMObserver()
	{
		PMModelManager.get_instance().add_observer(this);
	}
	
	public virtual void notify(string updated_key = "")
	{
	}
	
	protected object get_bind_data()
	{
		PMModelManager pmm = PMModelManager.get_instance ();
		
		object obj = pmm.get_bindable_data (bind_data);
		
		if (obj != null)
		{
			return obj;
		}
		
		return null;
	}
	
	/// <summary>
	/// Writes go through set_bindable_data, which notifies no observers; call notify_to_observers
	/// separately if other views must refresh.
	/// </summary>
	protected void update_bind_data(object v)
	{ 
		PMModelManager pmm = PMModelManager.get_instance ();
		
		Debug.Log ("set_bind_data:" + bind_data + " " + v); 
		
		pmm.set_bindable_data(bind_data, v);
	}
}
