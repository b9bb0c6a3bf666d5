/*
 * Gives access to achievement criteria values through a single static engine and to criteria
 * providers registered as "Criteria" plug-in extensions. A provider is found by exact name and
 * supplies the type-specific logic: incrementing a value, computing progress and parsing text. The
 * stored values themselves live in the engine, so CriteriaServices joins the two: it reads a value
 * from the engine, passes it through the provider and writes it back. Calls that need the engine
 * do nothing, or return null, while no engine is set.
 */
using System;
using System.Collections.Generic;
using System.Xml.XPath;

using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Core;

namespace DevExpress.ZenmeRix.Achievements {
  public class CriteriaServices : Service, ICriteriaEngine {
    const string ExtensionName = "Criteria";

    public const string SignatureParameter = "Signature";
    public const string CodeSimplification = "Simplification";
    public const string CodeMoving = "Move";

    public CriteriaServices() { }

    protected internal override string Name { get { return ExtensionName; } }

    /// <summary>
    /// Matching is exact and case-sensitive; the first provider with that name wins, and null comes
    /// back when none matches.
    /// </summary>
    public CriteriaProvider FindProvider(string criteriaName) {
      CriteriaProvider[] providers = Providers;
      if(providers == null) {
        return null;
      }
      foreach(CriteriaProvider provider in Providers) {
        if(string.Compare(provider.ProviderName, criteriaName, false) == 0) {
          return provider;
        }
      }
      return null;
    }

    public void SetCriteriaValue(string criteriaName, object value) {
      // The parameterless and single-parameter overloads pass an empty or one-element array to the
      // array overload.
      SetCriteriaValue(criteriaName, new string[] { }, value);
    }
    public void SetCriteriaValue(string criteriaName, string parameter, object value) {
      SetCriteriaValue(criteriaName, new string[] { parameter }, value);
    }
    public void SetCriteriaValue(string criteriaName, string[] parameters, object value) {
      if(Engine == null) {
        return;
      }
      Engine.SetCriteriaValue(criteriaName, parameters, value);
    }

    public object GetCriteriaValue(string criteriaName, string[] parameters) {
      if(Engine == null) {
        return null;
      }
      return Engine.GetCriteriaValue(criteriaName, parameters);
    }

    public void IncrementCriteriaValue(string criteriaName) {
      IncrementCriteriaValue(criteriaName, new string[] { });
    }
    public void IncrementCriteriaValue(string criteriaName, string parameter) {
      IncrementCriteriaValue(criteriaName, new string[] { parameter });
    }
    /// <summary>
    /// Runs in this order: look up the provider, read the current value, let the provider compute
    /// the next value, store it under the same parameters. Nothing happens if there is no engine or
    /// no provider.
    /// </summary>
    public void IncrementCriteriaValue(string criteriaName, string[] parameters) {
      CriteriaProvider provider = FindProvider(criteriaName);
      if(Engine == null || provider == null) {
        return;
      }
      // The value passed to the provider may be null when nothing is stored yet.
      object oldValue = GetCriteriaValue(criteriaName, parameters);
      oldValue = provider.IncrementCriteriaValue(oldValue);
      SetCriteriaValue(criteriaName, parameters, oldValue);
    }

    /// <summary>
    /// Returns 0 when no provider matches. With no engine the provider still runs, but receives a
    /// null current value.
    /// </summary>
    public double CalculateCriteriaProgress(string criteriaName, string[] parameters, object maxValue) {
      CriteriaProvider provider = FindProvider(criteriaName);
      if(provider != null) {
        object currentValue = GetCriteriaValue(criteriaName, parameters);
        return provider.CalculateCriteriaProgress(maxValue, currentValue);
      }
      return 0;
    }

    /// <summary>
    /// Adds one parameter per set flag, always in the order Signature, Simplification, Move; with
    /// MemberSignature and CodeMoving set the result is ["Signature","Move"], and with no flags it
    /// is empty.
    /// </summary>
    public string[] GetParametersFromApplicationSphere(FeatureApplicationSphere applicationSphere) {
      List<string> criteriaParams = new List<string>();
      if(applicationSphere.MemberSignature) {
        criteriaParams.Add(SignatureParameter);
      }
      if(applicationSphere.CodeSimplification) {
        criteriaParams.Add(CodeSimplification);
      }
      if(applicationSphere.CodeMoving) {
        criteriaParams.Add(CodeMoving);
      }
      return criteriaParams.ToArray();
    }

    /// <summary>
    /// Returns false with a null value when no provider matches; otherwise the provider decides the
    /// result.
    /// </summary>
    public bool TryGetValueFromString(string criteriaName, string stringValue, out object value) {
      value = null;
      CriteriaProvider provider = FindProvider(criteriaName);
      if(provider == null) {
        return false;
      }
      return provider.TryGetValueFromString(stringValue, out value);
    }


    #region Internals
    /// <summary>
    /// The getter asks the loader to demand the "Criteria" service only while no engine is set,
    /// then returns the field, which can still be null. The setter allows setting a value when none
    /// is set, and clearing it with null, but throws when an engine is replaced by another one.
    /// </summary>
    internal static ICriteriaEngine Engine {
      get {
        if(_Engine == null) {
          DemandResult demand = DevExpress.CodeRush.Core.CodeRush.LoaderEngine.DemandService(ExtensionName);
        }
        return _Engine;
      }
      set {
        if(_Engine != null && value != null) {
          throw new InvalidOperationException("CriteriaServices.Engine is already set.");
        }
        _Engine = value;
      }
    }

    static ICriteriaEngine _Engine;
    #endregion

    #region Privates
    /// <summary>
    /// Each read builds a fresh array from the registered extensions, so FindProvider sees
    /// extensions registered after earlier calls.
    /// </summary>
    public CriteriaProvider[] Providers {
      get {
        PlugInExtension[] extensions = DevExpress.CodeRush.Core.CodeRush.PlugInExtensions[ExtensionName];
        CriteriaProvider[] result = new CriteriaProvider[extensions.Length];
        // The copy requires every extension to be a CriteriaProvider.
        extensions.CopyTo(result, 0);
        return result;
      }
    }

    #endregion
  }
}
