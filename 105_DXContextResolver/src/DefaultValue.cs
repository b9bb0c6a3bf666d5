/*
 * One remembered answer for a context: a name, a parameter string, the result to report, and a
 * flag that makes the entry match any parameters.
 */
using DevExpress.CodeRush.Core;

namespace DX_ContextResolver
{public class DefaultValue {
    private string _Name;
    private string _Parameters;
    private ContextResult _ContextResult;
    private bool _IgnoreParameters;

    /// <summary>
    /// IgnoreParameters starts false; callers set it afterwards through the property.
    /// </summary>
    public DefaultValue(string name, string parameters, ContextResult contextResult) {
        _Name = name;
        _Parameters = parameters;
        _ContextResult = contextResult;
    }

    public void SetContextResult(ContextResult contextResult) {
        _ContextResult = contextResult;
    }

    /// <summary>
    /// Names and parameters are compared with ordinal string equality. With IgnoreParameters set,
    /// an entry for X(a) also satisfies Matches("X","b"), and ToString shows it as X(...).
    /// </summary>
    public bool Matches(string name, string parameters) {
        if (name != _Name)
            return false;

        if (_IgnoreParameters)
            return true;

        return parameters == _Parameters;
    }

    public override string ToString() {
        string parameters;
        if (_IgnoreParameters)
            parameters = "...";
        else
            parameters = _Parameters;
        return string.Format("{0}({1})", _Name, parameters);
    }

    public string Name {
        get {return _Name;}
    }
    public string Parameters {
        get {return _Parameters;}
    }
    public ContextResult ContextResult {
        get {return _ContextResult;}
    }
    public bool IgnoreParameters {
        get {return _IgnoreParameters;}
        set {_IgnoreParameters = value;}
    }
}
}
