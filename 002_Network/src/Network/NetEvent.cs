/*
 * Contract for events parsed from an XML node and a time value, each returning an Action.
 */
using System;
using System.Xml.Linq;

namespace Network
{
	public interface NetEvent
	{
		Action ParseEvent(long _Time, XContainer _Node);
	}
}
