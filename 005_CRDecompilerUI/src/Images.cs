/*
 * Image indices for tree node icons, one per kind of item shown.
 */
using System;
using System.Windows.Forms;

namespace CR_DecompilerUI {
	enum Images {
		/// <summary>
		/// Values from Class through Constant step by five, and from Namespace on they step by one.
		/// </summary>
		Class = 0,
		StaticClass = 5,
		Struct = 10,
		Interface = 15,
		Delegate = 20,
		Enumeration = 25,
		Field = 30,
		StaticField = 35,
		Method = 40,
		StaticMethod = 45,
		Constructor = 50,
		Property = 55,
		StaticProperty = 60,
		Event = 65,
		StaticEvent = 70,
		Constant = 75,
		Namespace = 80,
		StaticConstructor = 81,
		Reference = 82,
		EnumElement = 83,
		BackwardArrow = 84,
		ForwardArrow = 85,
		Error = 86,
		ResourceList = 87,
		Resource = 88,
		Loading = 89
	}
}
