/*
 * Base for master rows: adds a required ulong key, mst_id, that each subclass maps to its own ID
 * field.
 */
using UnityEngine;

public abstract class mst_base : DataBase
{
	public mst_base( object obj ) : base( obj ) {}
	public mst_base() {}
	
	public abstract ulong mst_id { get; }
}
