/*
 * Compares two sequences of parsed code elements structurally and reports the first difference
 * found. Compare calls InnerCompare, which pairs elements by position and hands each pair to
 * CheckEquals; that method checks nulls, runs CheckProperties on the pair, then recurses into both
 * elements' AllChildren. CheckProperties walks both type hierarchies in step, comparing public
 * instance property sets and the values of value-type or string properties. Any mismatch throws
 * the private exception, which Compare turns into a false result and a message.
 */
using System;
using System.Collections;
using System.Reflection;

namespace DevExpress.CodeRush.StructuralParser
{
	public class LiteComparer
	{
		private class LiteComparerExpection : Exception
		{
			public LiteComparerExpection(string message) : base(message)
			{
			}
		}

		private static bool CanCheckPropertyValue(PropertyInfo prop)
		{
			return (prop != null) && (prop.Name.Contains("Name") || prop.Name.Contains("Range") || prop.Name.Contains("Paren") || prop.Name.Contains("Type"));
		}
		
		/// <summary>
		/// Maps each public instance property name to its PropertyInfo. A repeated name would make
		/// Hashtable.Add throw ArgumentException, which Compare does not catch.
		/// </summary>
		private static Hashtable GetProperties(Type type)
		{
			Hashtable o = new Hashtable();
			
			PropertyInfo[] props = type.GetProperties(BindingFlags.Instance | BindingFlags.Public);
			if (props == null)
			{
				return o;
			}
			
			foreach (PropertyInfo propInfo in props)
			{
				o.Add(propInfo.Name, propInfo);
			}
			
			return o;
		}
		
		private static void CheckProperties(IElement expectedElement, IElement element)
		{
			Type expectedType = expectedElement.GetType();
			Type type = element.GetType();
			
			// The full type names are compared only once, here. Later passes compare base types by
			// their property sets alone.
			if (String.Compare(expectedType.FullName, type.FullName) != 0)
			{								
				throw new LiteComparerExpection(
					String.Format("Names of elements are not equal. Expected {0} but was {1}", 
						expectedType.FullName, 
						type.FullName));
			}
			
			// Each pass checks the properties seen from the current level of the hierarchy. Those
			// include inherited ones, so properties declared on a base type are checked again on
			// every pass below it.
			while (true)
			{
				PropertyInfo[] expectedProps = expectedType.GetProperties(BindingFlags.Instance | BindingFlags.Public);
				
				Hashtable props = GetProperties(type);
							
				if (expectedProps.Length != props.Count)
				{
					throw new LiteComparerExpection(
						String.Format("Fields count not equal for element {0}. Expected {1} but was {2}", 
							expectedElement.FullName,
							expectedProps.Length,
							props.Count));
				}
					
				for (int i = 0; i < expectedProps.Length; i++)
				{
					PropertyInfo expectedProp = expectedProps[i];
					// Properties are matched by name rather than by array index, so the order in
					// which reflection returns them does not matter.
					PropertyInfo property = props[expectedProp.Name] as PropertyInfo;
					if (property == null)
					{
						throw new LiteComparerExpection(
							String.Format("Property is absent in element {0}. Name {1}", 
							expectedElement.FullName,
							expectedProp.Name));
					}
						
					if (String.Compare(expectedProp.PropertyType.FullName, property.PropertyType.FullName) != 0)
					{	
						throw new LiteComparerExpection(
							String.Format("Property type names are not equal for element {0}. Expected {1} but was {2}", 
							expectedElement.FullName,
							expectedProp.PropertyType.FullName,
							property.PropertyType.Name));
					}

					if (expectedProp.PropertyType.IsValueType != property.PropertyType.IsValueType)
					{
						throw new LiteComparerExpection(
							String.Format("Property value types are not equal for element {0}. Expected {1} but was {2}", 
							expectedElement.FullName,
							expectedProp.PropertyType.IsValueType,
							property.PropertyType.IsValueType));
					}
					
					// The getters run on every property, even ones whose values are never
					// compared, so a throwing getter escapes Compare.
					object expectedValue = expectedProp.GetValue(expectedElement, null);
					object value = property.GetValue(element, null);
						
					// The test uses the runtime value, so a string property is compared only when
					// the expected value is not null. Other reference-typed properties are checked
					// only by type.
					if (expectedProp.PropertyType.IsValueType || expectedValue is string)
					{
							
						// Object.Equals compares boxed values by their own equality and treats two
						// nulls as equal.
						if (!Object.Equals(expectedValue, value))
							
						{
							throw new LiteComparerExpection(
								String.Format("Property values are not equal for element {0}. Property {1}. Expected {2} but was {3}", 
									new object[]{ 
										expectedElement.FullName,
										property.Name,
										expectedValue,
										value
									})
							);
						}
								
					}
				}
						
				expectedType = expectedType.BaseType;
				type = type.BaseType;
						
				// The walk stops when either hierarchy runs out or the actual type reaches
				// LiteElement or DocumentElement, so properties declared on those types are not
				// compared on their own pass.
				if ((expectedType == null) ||
					(type == null) ||
					(type.Name == "LiteElement") ||
					(type.Name == "DocumentElement"))
					return;
				
			}
		}
		
		private static void CheckEquals(IElement expectedElement, IElement actualElement)
		{
			// Two null elements count as equal.
			if (expectedElement == null &&
				actualElement == null)
				return;
			
			if 	(expectedElement == null)
				throw new LiteComparerExpection(
					String.Format("Expected element is null but actual it now: {0}", 
						actualElement.ToString())
				);
			
			if  (actualElement == null)
				throw new LiteComparerExpection(
					String.Format("Actual element is null but expected it now: {0}", 
						expectedElement.ToString())
				);
				
			CheckProperties(expectedElement, actualElement);
			
			InnerCompare(expectedElement.AllChildren, actualElement.AllChildren);
		}
		
		private static void InnerCompare(IEnumerable expectedElements, 
			IEnumerable actualElements)
		{		
			// Copying gives indexed access for pairing. A null sequence becomes empty, so null and
			// empty compare as equal.
			IElementCollection expected = new IElementCollection();
			if (expectedElements != null)
			{
				foreach (IElement element in expectedElements)
					expected.Add(element);
			}
			
			IElementCollection actual = new IElementCollection();
			if (actualElements != null)
			{
				foreach (IElement element in actualElements)
					actual.Add(element);
			}
						
			if (expected.Count != actual.Count)
				throw new LiteComparerExpection(
					String.Format("Node count differs: expedtec {0} but was {1}", 
						expected.Count, actual.Count)
				);
			
			// Elements are paired by position, so the same children in a different order count as
			// different.
			for (int i = 0; i < actual.Count; i++)
				CheckEquals(expected[i], actual[i]);
			
		}
		
		/// <summary>
		/// Returns true with an empty message when everything matches. Only the first mismatch is
		/// reported, because the exception ends the traversal.
		/// </summary>
		public static bool Compare(IEnumerable expectedElements, IEnumerable actualElements, out string message)
		{
			bool result = true;
			message = String.Empty;
			try
			{
				InnerCompare(expectedElements, actualElements);
			}
			catch (LiteComparerExpection exc)
			{
				result = false;
				message = exc.Message;
			}
			
			return result;
		}
	}
}
