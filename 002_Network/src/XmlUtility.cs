/*
 * Loads an XML file and replaces each INCLUDE element with content from the file it names,
 * resolved against the folder of the including file. The inserted content is either the whole root
 * or the children of the elements selected by NODE. Included files are loaded the same way, so
 * nested includes are expanded.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Collections.Generic;

using UnityEngine;

public static class XmlUtility {

	public static XDocument LoadXDocument( string _File ) {
		XDocument _Document = XDocument.Load( _File );
		Process( Path.GetDirectoryName( _File ), _Document.Root );
		return _Document;
	}

	static void Process( string _Folder, XElement _Node ) {
		if( _Node.Name == "INCLUDE" ) {
			var x = XmlUtility.LoadXDocument( Path.Combine( _Folder, _Node.Attribute( "FILE" ).Value ) );
			if( x != null ) {
				var n = _Node.Attribute( "NODE" );
				if( n != null ) {
					_Node.AddAfterSelf( x.SelectElements( n.Value ).Elements() );
				} else {
					_Node.AddAfterSelf( x.Root );
				}
				_Node.Remove();
			}
		} else {
			// ToList copies the children first, because Process can add and remove siblings while
			// the loop runs.
			foreach( var item in _Node.Elements().ToList() ) {
				XmlUtility.Process( _Folder, item );
			}
		}
	}
}
