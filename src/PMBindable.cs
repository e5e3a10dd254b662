/*
 * Bound data objects carry an index and a label and can turn themselves into UI components through
 * convert. The base item becomes a PMElement holding only its label, and the base list converts to
 * null.
 */
using System.Collections.Generic;
using simple_json;


public class PMBindableBase {
	public int index = -1;
	public string label_text = string.Empty;
}

public class PMBindable : PMBindableBase {
	
	public PMBindable() {
		
	}
	
	public virtual PMComponent convert(PMComponent parent) {
		return new PMElement() { label_text = this.label_text };
	}
}

public class PMBindableList<T> : List<T> {
	public PMBindableList() {
		
	}
	
	public virtual PMLayout convert(PMComponent parent) {
		return null;
	}
}
