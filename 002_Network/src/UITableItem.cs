/*
 * Abstract UI node that carries a TableInfo and a request id.
 */
using UnityEngine;

public abstract class UITableItem : UINode
{ 
	public virtual TableInfo TableInfo { get; set; }
	
	public long RequestID { get; set; }
}
