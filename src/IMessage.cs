/*
 * Read-only message contract that exposes a numeric ID and a string type.
 */
using System;

public interface IMessage  {
	int ID {get;}
	string Type{get;}
}
