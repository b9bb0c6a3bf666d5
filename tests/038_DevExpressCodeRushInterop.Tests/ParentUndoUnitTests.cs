using System.Collections.Generic;
using DevExpress.CodeRush.Interop.OLE.Helpers;
using Microsoft.VisualStudio.OLE.Interop;
using Xunit;

public class ParentUndoUnitTests
{
    class Step : UndoUnit
    {
        readonly string _Name;
        readonly List<string> _Log;
        public Step(string name, List<string> log) { _Name = name; _Log = log; }
        protected override void Execute() { _Log.Add(_Name); }
        protected override UndoUnit ReverseUnit() { return null; }
        protected override string Description { get { return _Name; } }
    }

    [Fact]
    public void UndoingAGroup_UndoesItsUnitsLastFirst_AndNestedGroupsAsOne()
    {
        List<string> log = new List<string>();
        ParentUndoUnit group = new ParentUndoUnit("Rename");
        IOleParentUndoUnit groupObject = (IOleParentUndoUnit)group.UnitObject;
        groupObject.Add((IOleUndoUnit)new Step("a", log).UnitObject);

        // While a nested group is open, added units go into it.
        ParentUndoUnit nested = new ParentUndoUnit("Format");
        IOleParentUndoUnit nestedObject = (IOleParentUndoUnit)nested.UnitObject;
        groupObject.Open(nestedObject);
        groupObject.Add((IOleUndoUnit)new Step("b", log).UnitObject);
        Assert.Equal(0, groupObject.Close(nestedObject, 1));
        Assert.Equal(1, groupObject.Close(nestedObject, 1));
        groupObject.Add((IOleUndoUnit)new Step("c", log).UnitObject);

        Assert.Equal(3, group.Count);
        Assert.Equal(1, nested.Count);
        ((IOleUndoUnit)groupObject).Do(null);
        Assert.Equal(new[] { "c", "b", "a" }, log);

        string description;
        ((IOleUndoUnit)groupObject).GetDescription(out description);
        Assert.Equal("Rename", description);
    }

    [Fact]
    public void ClosingWithoutCommit_DropsTheNestedGroup()
    {
        List<string> log = new List<string>();
        ParentUndoUnit group = new ParentUndoUnit("Edit");
        IOleParentUndoUnit groupObject = (IOleParentUndoUnit)group.UnitObject;
        ParentUndoUnit nested = new ParentUndoUnit("Discarded");
        groupObject.Open((IOleParentUndoUnit)nested.UnitObject);
        groupObject.Add((IOleUndoUnit)new Step("x", log).UnitObject);
        groupObject.Close((IOleParentUndoUnit)nested.UnitObject, 0);

        Assert.Equal(0, group.Count);
        ((IOleUndoUnit)groupObject).Do(null);
        Assert.Empty(log);
    }
}
