using System;
using DevExpress.ZenmeRix.MetaData;
using System.Collections.Generic;

namespace DevExpress.CodeRush.StructuralParser
{
  public static class MetaDataHelper
  {
    public static IMemberElement BuildMember(IMemberInfo memberInfo)
    {
      try
      {
        if (ParserServices.HasDecompilerService)
          ParserServices.DecompilerService.InitCaching();

        LiteMetaDataConverter converter = new LiteMetaDataConverter();
        return converter.BuildMember(memberInfo);
      }
      finally
      {
        if (ParserServices.HasDecompilerService)
          ParserServices.DecompilerService.StopCaching();
      }
    }

    /// <summary>
    /// A null cache or a null converter cache makes this a no-op. Entries are copied with
    /// Dictionary.Add, so an element key already present in cache throws ArgumentException.
    /// </summary>
    private static void AddConverterCache(Dictionary<LanguageElement, IMetaDataInfo> cache, LanguageElementMetaDataConverter converter)
    {
      if (cache == null)
        return;

      Dictionary<LanguageElement, IMetaDataInfo> converterCache = converter.Cache;
      if (converterCache == null)
        return;
      
      foreach (var item in converterCache)
        cache.Add(item.Key, item.Value);
    }

    /// <summary>
    /// Returns null for a null converter without touching the cache; otherwise the cache is merged
    /// even when BuildMember returns null.
    /// </summary>
    private static IMemberElement GetMember(IMemberInfo memberInfo, LanguageElementMetaDataConverter converter, Dictionary<LanguageElement, IMetaDataInfo> cache)
    {
      if (converter == null)
        return null;
      IMemberElement result = converter.BuildMember(memberInfo);
      AddConverterCache(cache, converter);
      return result;
    }

    /// <summary>
    /// A result that is not an Attribute returns null before the merge, so its cache entries are
    /// dropped. Otherwise the attribute is wrapped in a new AttributeSection, and the caller
    /// receives a section holding exactly that one attribute.
    /// </summary>
    private static AttributeSection GetAttribute(ICustomAttributeInfo attribute, LanguageElementMetaDataConverter converter, Dictionary<LanguageElement, IMetaDataInfo> cache)
    {
      if (converter == null)
        return null;
      Attribute result = converter.BuildAttribute(attribute) as Attribute;
      if (result == null)
        return null;
      AddConverterCache(cache, converter);
      AttributeSection section = new AttributeSection();
      section.AddAttribute(result);
      return section;
    }

    private static LanguageElement GetTypeDeclaration(ITypeInfo typeInfo, LanguageElementMetaDataConverter converter, Dictionary<LanguageElement, IMetaDataInfo> cache)
    {
      if (converter == null)
        return null;
      // The cast yields null for a result that is not a LanguageElement, but the cache is still
      // merged.
      LanguageElement result = converter.BuildType(typeInfo) as LanguageElement;
      AddConverterCache(cache, converter);
      return result;
    }

    public static LanguageElement GetTypeDeclaration(ITypeInfo typeInfo)
    {
      // The fresh dictionary is never returned, so callers that need the element-to-metadata map
      // must use an overload that takes one.
      return GetTypeDeclaration(typeInfo, new Dictionary<LanguageElement, IMetaDataInfo>());
    }

    public static LanguageElement GetTypeDeclaration(ITypeInfo typeInfo, Dictionary<LanguageElement, IMetaDataInfo> cache)
    {
      return GetTypeDeclaration(typeInfo, ParserLanguageID.CSharp, cache);
    }

    public static LanguageElement GetTypeDeclaration(ITypeInfo typeInfo, ParserLanguageID languageID, Dictionary<LanguageElement, IMetaDataInfo> cache)
    {
      return GetTypeDeclaration(typeInfo, new LanguageElementMetaDataConverter(languageID), cache);
    }

    public static Method GetMethod(IMethodInfo methodInfo)
    {
      return GetMethod(methodInfo, ParserLanguageID.CSharp);
    }

    public static Method GetMethod(IMethodInfo methodInfo, ParserLanguageID languageID)
    {
      // The result is cast to Method, so a member info that builds some other kind of element
      // yields null; GetField, GetProperty and GetEvent behave the same way for their types.
      return GetMember(methodInfo, new LanguageElementMetaDataConverter(languageID), new Dictionary<LanguageElement, IMetaDataInfo>()) as Method;
    }

    public static Variable GetField(IFieldInfo fieldInfo)
    {
      return GetField(fieldInfo, ParserLanguageID.CSharp);
    }

    public static Variable GetField(IFieldInfo fieldInfo, ParserLanguageID languageID)
    {
      return GetMember(fieldInfo, new LanguageElementMetaDataConverter(languageID), new Dictionary<LanguageElement, IMetaDataInfo>()) as Variable;
    }

    public static Property GetProperty(IPropertyInfo propertyInfo)
    {
      return GetProperty(propertyInfo, ParserLanguageID.CSharp);
    }

    public static Property GetProperty(IPropertyInfo propertyInfo, ParserLanguageID languageID)
    {
      return GetMember(propertyInfo, new LanguageElementMetaDataConverter(languageID), new Dictionary<LanguageElement, IMetaDataInfo>()) as Property;
    }

    public static Event GetEvent(IEventInfo eventInfo)
    {
      return GetEvent(eventInfo, ParserLanguageID.CSharp);
    }

    public static Event GetEvent(IEventInfo eventInfo, ParserLanguageID languageID)
    {
      return GetMember(eventInfo, new LanguageElementMetaDataConverter(languageID), new Dictionary<LanguageElement, IMetaDataInfo>()) as Event;
    }

    public static TypeReferenceExpression GetTypeReference(ITypeInfo typeInfo)
    {
      return GetTypeReference(typeInfo, new Dictionary<LanguageElement, IMetaDataInfo>());
    }

    public static TypeReferenceExpression GetTypeReference(ITypeInfo typeInfo, Dictionary<LanguageElement, IMetaDataInfo> cache)
    {
      return GetTypeReference(typeInfo, ParserLanguageID.CSharp, cache);
    }

    public static TypeReferenceExpression GetTypeReference(ITypeInfo typeInfo, ParserLanguageID languageID, Dictionary<LanguageElement, IMetaDataInfo> cache)
    {
      LanguageElementMetaDataConverter converter = new LanguageElementMetaDataConverter(languageID);
      // Calls NewTypeReference rather than the BuildType used by GetTypeDeclaration; a result that
      // is not a TypeReferenceExpression becomes null while the cache is still merged.
      TypeReferenceExpression result = converter.NewTypeReference(typeInfo) as TypeReferenceExpression;
      AddConverterCache(cache, converter);
      return result;

    }

    public static LanguageElement GetLanguageElement(IMetaDataInfo info)
    {
      return GetLanguageElement(info, new Dictionary<LanguageElement, IMetaDataInfo>());
    }

    public static LanguageElement GetLanguageElement(IMetaDataInfo info, Dictionary<LanguageElement, IMetaDataInfo> cache)
    {
      return GetLanguageElement(info, ParserLanguageID.CSharp, cache);
    }
 
    /// <summary>
    /// An info is tried as a member first, then as a type, then as a custom attribute, and the
    /// first match decides. A null info, or one of any other kind, returns null.
    /// </summary>
    public static LanguageElement GetLanguageElement(IMetaDataInfo info, ParserLanguageID languageID, Dictionary<LanguageElement, IMetaDataInfo> cache)
    {
      if (info == null)
        return null;
      LanguageElementMetaDataConverter converter = new LanguageElementMetaDataConverter(languageID);
      IMemberInfo memberInfo = info as IMemberInfo;
      if (memberInfo != null)
        return GetMember(memberInfo, converter, cache) as LanguageElement;
      ITypeInfo typeInfo = info as ITypeInfo;
      // Types use the same converter, so the languageID argument applies to them as well.
      if (typeInfo != null)
        return GetTypeDeclaration(typeInfo, converter, cache);
      ICustomAttributeInfo attributeInfo = info as ICustomAttributeInfo;
      if (attributeInfo != null)
        return GetAttribute(attributeInfo, converter, cache);
      return null;
    }
    /// <summary>
    /// For int?, the closed type is generic but not a definition, so its GenericDefinition is
    /// compared by full name and matches System.Nullable`1. Non-generic types and a null receiver
    /// return false.
    /// </summary>
    public static bool IsNullable(this ITypeInfo type)  
    {
      if (type == null || !type.IsGeneric)
        return false;
      // A generic definition is compared as it is; a closed type is replaced by its definition,
      // and a missing definition returns false.
      ITypeInfo genericType = type.IsGenericDefinition ? type : type.GenericDefinition;
      if (genericType == null)
        return false;
      return genericType.FullName == "System.Nullable`1";
    }
  }
}
