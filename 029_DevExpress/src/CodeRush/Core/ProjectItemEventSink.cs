/*
 * Relays item add, remove and rename events from several project kinds, which the IDE exposes
 * under separate names, as one set of CodeRush project item events. Start creates a table and asks
 * for each named events object in turn; each one found gets the same three handlers and is stored
 * under its name. Stop walks the table to detach the handlers from every stored object and then
 * drops the table, so kinds that were skipped are never touched.
 */
using EnvDTE;
using DevExpress.CodeRush.Common;
using System.Collections;
using DevExpress.CodeRush.Diagnostics.Events;
using DevExpress.CodeRush.Diagnostics;
using DevExpress.ZenmeRix.Collections;

namespace DevExpress.CodeRush.Core {
    public static partial class EventNexus {
        partial class VSEventManager {
            partial class ProjectItemEventSink : VSEventSink {
                Hashtable m_ProjectItemEventsTable;
                protected override void Start() {
                    // Created anew on every Start, so a restart begins with an empty table.
                    m_ProjectItemEventsTable = DictionaryFactory.CreateAdaptiveHash();
                    Log.Send("Hooking project item events.");
                    AddProjectItemEvents("VBProjectItemsEvents", "Visual Basic .NET");
                    AddProjectItemEvents("VJSharpProjectItemsEvents", "Visual J#");
                    AddProjectItemEvents("CSharpProjectItemsEvents", "Visual C#");
                    AddProjectItemEvents("WebsiteItemsEvents", "Visual Studio 2005 Web Projects");
                }
                protected override string Name { get { return "Project Items"; } }
                protected override void Stop() {
                    if (m_ProjectItemEventsTable == null)
                        return;
                    foreach (ProjectItemsEvents events in m_ProjectItemEventsTable.Values) {
                        events.ItemAdded -= ehItemAdded;
                        events.ItemRemoved -= ehItemRemoved;
                        events.ItemRenamed -= ehItemRenamed;
                    }
                    // Clearing the table makes a second Stop return at the null check.
                    m_ProjectItemEventsTable = null;
                }
                /// <summary>
                /// A project kind the IDE does not know throws; that kind is logged and skipped so
                /// the others are still hooked.
                /// </summary>
                void AddProjectItemEvents(string eventsName, string language) {
                    ProjectItemsEvents events;
                    try {
                        // The as cast turns an object of another type into null, which then takes
                        // the same skip path as a thrown exception.
                        events = CodeRush.ApplicationObject.Events.GetObject(eventsName) as ProjectItemsEvents;
                    }
                    catch (System.Exception) {
                        events = null;
                    }
                    if (events == null) {
                        Log.Send(string.Format("No project item events for {0}.", language));
                        return;
                    }
                    events.ItemAdded += ehItemAdded;
                    events.ItemRemoved += ehItemRemoved;
                    events.ItemRenamed += ehItemRenamed;
                    // Indexer assignment rather than Add, so a repeated name overwrites the entry
                    // instead of throwing.
                    m_ProjectItemEventsTable[eventsName] = events;
                }
                void ehItemAdded(ProjectItem projectItem) {
                    FireHandler(EventKey.ProjectItemAdded, projectItem);
                }
                void ehItemRemoved(ProjectItem projectItem) {
                    FireHandler(EventKey.ProjectItemRemoved, projectItem);
                }
                void ehItemRenamed(ProjectItem projectItem, string oldName) {
                    FireHandler(EventKey.ProjectItemRenamed, projectItem, oldName);
                }
            }
        }
    }
}
