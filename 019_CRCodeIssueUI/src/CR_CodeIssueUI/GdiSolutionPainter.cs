/*
 * Lays out every project of the active solution side by side across the indicator margin. The
 * layout is kept as a list of GdiProjectPainter objects stored in SolutionPainter's shared static
 * fields. The static constructor subscribes to solution, project and item events, and each of
 * these only calls Invalidate to drop that cache. The next PaintIssues call then rebuilds the
 * list, divides the rectangle width by the total file count and paints the projects in alternating
 * colours.
 */
using System.Collections.Generic;
using System.Drawing;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using EnvDTE;
using System.Windows.Forms;
using Project = EnvDTE.Project;

namespace CR_CodeIssueUI
{
    public class GdiSolutionPainter
    {
        #region Constructor (1)

        /// <summary>
        /// A static constructor runs before the class is first used, so these handlers are attached
        /// once per load of the type.
        /// </summary>
        static GdiSolutionPainter()
        {
            EventNexus.DocumentRenamed += new DocumentRenamedEventHandler(EventNexus_DocumentRenamed);
            EventNexus.ProjectAdded += new ProjectHandler(EventNexus_ProjectAdded);
            EventNexus.ProjectItemAdded += new ProjectItemHandler(EventNexus_ProjectItemAdded);
            EventNexus.ProjectItemRemoved += new ProjectItemHandler(EventNexus_ProjectItemRemoved);
            EventNexus.ProjectItemRenamed += new ProjectItemRenamedHandler(EventNexus_ProjectItemRenamed);
            EventNexus.ProjectRemoved += new ProjectHandler(EventNexus_ProjectRemoved);
            EventNexus.ProjectRenamed += new ProjectRenamedHandler(EventNexus_ProjectRenamed);
            EventNexus.SolutionConfigurationChanged += new SolutionConfigurationChangedEventHandler(EventNexus_SolutionConfigurationChanged);
            EventNexus.SolutionItemAdded += new ProjectItemHandler(EventNexus_SolutionItemAdded);
            EventNexus.SolutionItemRemoved += new ProjectItemHandler(EventNexus_SolutionItemRemoved);
            EventNexus.SolutionItemRenamed += new ProjectItemRenamedHandler(EventNexus_SolutionItemRenamed);
            EventNexus.SolutionOpened += new DefaultHandler(EventNexus_SolutionOpened);
            EventNexus.AfterSolutionClosing += new DefaultHandler(EventNexus_AfterSolutionClosing);
        }
        #endregion Constructor 

        #region Methods (16)
        // Private Methods (15) 

        private static void EventNexus_AfterSolutionClosing()
        {
            // Every event handler here only invalidates, so the layout is rebuilt at the next
            // paint rather than on each event.
            Invalidate();
        } 

        private static void EventNexus_SolutionOpened()
        {
            Invalidate();
        } 

        private static void EventNexus_SolutionItemRenamed(ProjectItem projectItem, string oldName)
        {
            Invalidate();
        } 

        private static void EventNexus_SolutionItemRemoved(ProjectItem projectItem)
        {
            Invalidate();
        } 

        private static void EventNexus_SolutionItemAdded(ProjectItem projectItem)
        {
            Invalidate();
        } 

        private static void EventNexus_SolutionConfigurationChanged(SolutionConfigurationChangedEventArgs ea)
        {
            Invalidate();
        } 

        private static void EventNexus_ProjectRenamed(Project project, string oldName)
        {
            Invalidate();
        } 

        private static void EventNexus_ProjectRemoved(Project project)
        {
            Invalidate();
        } 

        private static void EventNexus_ProjectItemRenamed(ProjectItem projectItem, string oldName)
        {
            Invalidate();
        } 

        private static void EventNexus_ProjectItemRemoved(ProjectItem projectItem)
        {
            Invalidate();
        } 

        private static void EventNexus_ProjectItemAdded(ProjectItem projectItem)
        {
            Invalidate();
        } 

        private static void EventNexus_ProjectAdded(Project project)
        {
            Invalidate();
        } 

        private static void EventNexus_DocumentRenamed(DocumentRenamedEventArgs ea)
        {
            Invalidate();
        } 

        private static void RebuildProjectPainters()
        {
            // An empty list is assigned before the solution check. With no active solution, the
            // list is therefore non-null and the rebuild does not repeat on every paint until the
            // next Invalidate.
            SolutionPainter.ProjectPainters = new List<ProjectPainter>();
            SolutionElement solutionElement = CodeRush.Source.ActiveSolution;
            if (solutionElement == null)
                return;
            int startingIndex = 0;
            // Each project starts where the previous one ended. For projects with 3, 5 and 2
            // files, the starting indices are 0, 3 and 8, and TotalFiles ends at 10.
            foreach (ProjectElement pe in solutionElement.AllProjects)
            {
                GdiProjectPainter pPainter = new GdiProjectPainter(startingIndex, pe);
                SolutionPainter.ProjectPainters.Add(pPainter);
                startingIndex += pPainter.NumFiles;
            }
            SolutionPainter.TotalFiles = startingIndex;
        }

        private static void Invalidate()
        {
            // A null ProjectPainters is the signal PaintIssues checks before rebuilding. The
            // cached highlight image in FilePainter is also cleared.
            SolutionPainter.TotalFiles = 0;
            SolutionPainter.ProjectPainters = null;
            FilePainter.HighlightImage = null;
         }

        // Public Methods (1) 

        public static void PaintIssues(Graphics graphics, TextView textView, Rectangle rect)
        {
            // The background is filled before any checks, so an empty solution still shows the
            // margin colour.
            using (SolidBrush bkBrush = new SolidBrush(CodeRush.VSSettings.IndicatorMargin.BackgroundColor))
                graphics.FillRectangle(bkBrush, rect);
            if (SolutionPainter.ProjectPainters == null)
                RebuildProjectPainters();
            if (SolutionPainter.TotalFiles <= 0)
                return;
            // Each file gets an equal share of the width. For example, 200 pixels over 10 files
            // gives 20 each.
            SolutionPainter.FileWidth = rect.Width / (double)SolutionPainter.TotalFiles;
            // Only GdiProjectPainter entries are drawn, and they alone toggle the colour. The
            // first one drawn uses the even colours.
            bool isOdd = false;
            foreach (ProjectPainter pp in SolutionPainter.ProjectPainters)
            {
                GdiProjectPainter projPainter = pp as GdiProjectPainter;
                if (projPainter != null)
                {
                    projPainter.Paint(graphics, rect, SolutionPainter.FileWidth, isOdd);
                    isOdd = !isOdd;
                }
            }
        }
        #endregion Methods 
    }
}
