/*
 * Parses two unsigned counts, free and purchased, from keys of the same names, reading both
 * unconditionally.
 */
using UnityEngine;

public class Data_used_ore : DataBase
{
	public uint free{ get; private set; }
	public uint purchased{ get; private set; }

	public Data_used_ore( object obj ) : base( obj )
	{
	}

	public Data_used_ore()
	{
	}

	public override void Init( object obj )
	{
		base.Init( obj );
		free = getValue<uint>( "free" );
		purchased = getValue<uint>( "purchased" );
	}
}
