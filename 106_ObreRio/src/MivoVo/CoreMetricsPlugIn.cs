/*
 * Publishes ten code metrics and computes each one on request. InitializeComponent creates every
 * CodeMetricProvider in one designer container. Between BeginInit and EndInit it sets each
 * provider's names, target (members or types), registration flag and warning threshold, and hooks
 * its GetMetricValue event to a handler below. Each handler reads e.LanguageElement, computes a
 * value either directly or through the MivoVo.Metrics helpers, and writes it to e.Value. When the
 * element is not of the kind a handler needs, the handler returns without setting a value.
 */
using System;
using System.ComponentModel;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using MivoVo.Metrics;

namespace MivoVo
{
	public class CoreMetricsPlugIn : StandardPlugIn
	{
		#region Field variables
		/// <summary>
		/// The first four providers target members and the other six target types, as set in
		/// InitializeComponent.
		/// </summary>
		private DevExpress.CodeRush.Extensions.CodeMetricProvider lineCountMetric;
		private DevExpress.CodeRush.Extensions.CodeMetricProvider cyclomaticComplexityMetric;
		private DevExpress.CodeRush.Extensions.CodeMetricProvider maintenanceComplexityMetric;
		private DevExpress.CodeRush.Extensions.CodeMetricProvider referenceCountMetric;
		private DevExpress.CodeRush.Extensions.CodeMetricProvider LCOM;
		private DevExpress.CodeRush.Extensions.CodeMetricProvider NOCMetric;
		private DevExpress.CodeRush.Extensions.CodeMetricProvider DITMetric;
		private DevExpress.CodeRush.Extensions.CodeMetricProvider PMIMetric;
		private DevExpress.CodeRush.Extensions.CodeMetricProvider NMIMetric;
		private DevExpress.CodeRush.Extensions.CodeMetricProvider PrIMMetric;
		#region Component Designer generated code

		/// <summary>
		/// Container that owns every provider, since each is constructed with it.
		/// </summary>
		private IContainer components = null;

		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CoreMetricsPlugIn));
            this.lineCountMetric = new DevExpress.CodeRush.Extensions.CodeMetricProvider(this.components);
            this.cyclomaticComplexityMetric = new DevExpress.CodeRush.Extensions.CodeMetricProvider(this.components);
            this.maintenanceComplexityMetric = new DevExpress.CodeRush.Extensions.CodeMetricProvider(this.components);
            this.referenceCountMetric = new DevExpress.CodeRush.Extensions.CodeMetricProvider(this.components);
            this.LCOM = new DevExpress.CodeRush.Extensions.CodeMetricProvider(this.components);
            this.NOCMetric = new DevExpress.CodeRush.Extensions.CodeMetricProvider(this.components);
            this.DITMetric = new DevExpress.CodeRush.Extensions.CodeMetricProvider(this.components);
            this.PMIMetric = new DevExpress.CodeRush.Extensions.CodeMetricProvider(this.components);
            this.NMIMetric = new DevExpress.CodeRush.Extensions.CodeMetricProvider(this.components);
            this.PrIMMetric = new DevExpress.CodeRush.Extensions.CodeMetricProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.lineCountMetric)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cyclomaticComplexityMetric)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.maintenanceComplexityMetric)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.referenceCountMetric)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.LCOM)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.NOCMetric)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.DITMetric)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.PMIMetric)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.NMIMetric)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.PrIMMetric)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // lineCountMetric
            // 
            this.lineCountMetric.Description = "Calculates the number of lines within a member.";
            this.lineCountMetric.DisplayName = "Line Count";
            this.lineCountMetric.MetricGoal = DevExpress.CodeRush.Core.MetricGoal.Members;
            this.lineCountMetric.ProviderName = "LineCount";
            this.lineCountMetric.Register = true;
            this.lineCountMetric.WarningValue = 200;
            this.lineCountMetric.GetMetricValue += new DevExpress.CodeRush.Extensions.GetMetricValueEventHandler(this.lineCountMetric_GetMetricValue);
            // 
            // cyclomaticComplexityMetric
            // 
            this.cyclomaticComplexityMetric.Description = resources.GetString("cyclomaticComplexityMetric.Description");
            this.cyclomaticComplexityMetric.DisplayName = "Cyclomatic Complexity";
            this.cyclomaticComplexityMetric.MetricGoal = DevExpress.CodeRush.Core.MetricGoal.Members;
            this.cyclomaticComplexityMetric.ProviderName = "CyclomaticComplexity";
            this.cyclomaticComplexityMetric.Register = true;
            this.cyclomaticComplexityMetric.WarningValue = 25;
            this.cyclomaticComplexityMetric.GetMetricValue += new DevExpress.CodeRush.Extensions.GetMetricValueEventHandler(this.cyclomaticComplexityMetric_GetMetricValue);
            // 
            // maintenanceComplexityMetric
            // 
            this.maintenanceComplexityMetric.Description = resources.GetString("maintenanceComplexityMetric.Description");
            this.maintenanceComplexityMetric.DisplayName = "Maintenance Complexity";
            this.maintenanceComplexityMetric.MetricGoal = DevExpress.CodeRush.Core.MetricGoal.Members;
            this.maintenanceComplexityMetric.ProviderName = "MaintenanceComplexity";
            this.maintenanceComplexityMetric.Register = true;
            this.maintenanceComplexityMetric.WarningValue = 1000;
            this.maintenanceComplexityMetric.GetMetricValue += new DevExpress.CodeRush.Extensions.GetMetricValueEventHandler(this.maintenanceComplexityMetric_GetMetricValue);
            // 
            // referenceCountMetric
            // 
            this.referenceCountMetric.Description = "Calculates the number of references to a particular member.";
            this.referenceCountMetric.MetricGoal = DevExpress.CodeRush.Core.MetricGoal.Members;
            this.referenceCountMetric.ProviderName = "Reference Count";
            this.referenceCountMetric.Register = false;
            this.referenceCountMetric.WarningValue = 300;
            this.referenceCountMetric.GetMetricValue += new DevExpress.CodeRush.Extensions.GetMetricValueEventHandler(this.referenceCountMetric_GetMetricValue);
            // 
            // LCOM
            // 
            this.LCOM.Description = "";
            this.LCOM.DisplayName = "Lack Cohesion Of   Methods";
            this.LCOM.MetricGoal = DevExpress.CodeRush.Core.MetricGoal.Types;
            this.LCOM.ProviderName = "LCOM";
            this.LCOM.Register = false;
            this.LCOM.WarningValue = 0;
            this.LCOM.GetMetricValue += new DevExpress.CodeRush.Extensions.GetMetricValueEventHandler(this.LCOM_GetMetricValue);
            // 
            // NOCMetric
            // 
            this.NOCMetric.Description = "Number Of Children";
            this.NOCMetric.DisplayName = "Number Of Children";
            this.NOCMetric.MetricGoal = DevExpress.CodeRush.Core.MetricGoal.Types;
            this.NOCMetric.ProviderName = "NOC";
            this.NOCMetric.Register = true;
            this.NOCMetric.WarningValue = 0;
            this.NOCMetric.GetMetricValue += new DevExpress.CodeRush.Extensions.GetMetricValueEventHandler(this.NOCMetric_GetMetricValue);
            // 
            // DITMetric
            // 
            this.DITMetric.Description = "Depth of Inheritance Tree";
            this.DITMetric.DisplayName = "Depth of Inheritance Tree";
            this.DITMetric.MetricGoal = DevExpress.CodeRush.Core.MetricGoal.Types;
            this.DITMetric.ProviderName = "DIT";
            this.DITMetric.Register = true;
            this.DITMetric.WarningValue = 0;
            this.DITMetric.GetMetricValue += new DevExpress.CodeRush.Extensions.GetMetricValueEventHandler(this.DITMetric_GetMetricValue);
            // 
            // PMIMetric
            // 
            this.PMIMetric.Description = "Potential Methods Inherited ";
            this.PMIMetric.DisplayName = "Potential Methods Inherited ";
            this.PMIMetric.MetricGoal = DevExpress.CodeRush.Core.MetricGoal.Types;
            this.PMIMetric.ProviderName = "PMI";
            this.PMIMetric.Register = true;
            this.PMIMetric.WarningValue = 0;
            this.PMIMetric.GetMetricValue += new DevExpress.CodeRush.Extensions.GetMetricValueEventHandler(this.PMIMetric_GetMetricValue);
            // 
            // NMIMetric
            // 
            this.NMIMetric.Description = "Number of Methods Inherited";
            this.NMIMetric.DisplayName = "Number of Methods Inherited";
            this.NMIMetric.MetricGoal = DevExpress.CodeRush.Core.MetricGoal.Types;
            this.NMIMetric.ProviderName = "NMI";
            this.NMIMetric.Register = true;
            this.NMIMetric.WarningValue = 0;
            this.NMIMetric.GetMetricValue += new DevExpress.CodeRush.Extensions.GetMetricValueEventHandler(this.NMIMetric_GetMetricValue);
            // 
            // PrIMMetric
            // 
            this.PrIMMetric.Description = "Number of Private Instance Methods";
            this.PrIMMetric.DisplayName = "Number of Private Instance Methods";
            this.PrIMMetric.MetricGoal = DevExpress.CodeRush.Core.MetricGoal.Types;
            this.PrIMMetric.ProviderName = "PrIM";
            this.PrIMMetric.Register = true;
            this.PrIMMetric.WarningValue = 0;
            this.PrIMMetric.GetMetricValue += new DevExpress.CodeRush.Extensions.GetMetricValueEventHandler(this.PrIMMetric_GetMetricValue);
            ((System.ComponentModel.ISupportInitialize)(this.lineCountMetric)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cyclomaticComplexityMetric)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.maintenanceComplexityMetric)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.referenceCountMetric)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.LCOM)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.NOCMetric)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.DITMetric)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.PMIMetric)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.NMIMetric)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.PrIMMetric)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

		}

		#endregion
		#endregion

		/// <summary>
		/// All providers are built and wired here at construction, not in InitializePlugIn.
		/// </summary>
		public CoreMetricsPlugIn()
		{
			// Required by the IDE.
			InitializeComponent();
		}
		/// <summary>
		/// Nothing is set up here or released in FinalizePlugIn; all setup lives in
		/// InitializeComponent.
		/// </summary>
		public override void InitializePlugIn()
		{
            
		}
		public override void FinalizePlugIn()
		{
		}

        #region Implementation
        
 
		private void lineCountMetric_GetMetricValue(object sender, DevExpress.CodeRush.Extensions.GetMetricValueEventArgs e)
		{
			e.Value = e.LanguageElement.Range.LineCount;
		}

		private void cyclomaticComplexityMetric_GetMetricValue(object sender, DevExpress.CodeRush.Extensions.GetMetricValueEventArgs e)
		{
			e.Value = e.LanguageElement.GetCyclomaticComplexity();
		}

		private void maintenanceComplexityMetric_GetMetricValue(object sender, DevExpress.CodeRush.Extensions.GetMetricValueEventArgs e)
		{
			e.Value = e.LanguageElement.GetMaintenanceComplexity();
		}

		/// <summary>
		/// Created on the first call to GetReferenceCount and reused for every later count.
		/// </summary>
		private ReferenceSearcher _ReferenceSearcher;

		/// <summary>
		/// Counts lite references to a member within a scope chosen by its visibility. A private
		/// member is searched only inside its parent, and any other member is searched across the
		/// whole active solution. Any exception from the search is swallowed and, like a null
		/// result, yields 0, so a failed search reads the same as an unreferenced member.
		/// </summary>
		public int GetReferenceCount(IMemberElement declaration)
		{
			if (_ReferenceSearcher == null)
			{
				_ReferenceSearcher = new ReferenceSearcher(DevExpress.CodeRush.Core.CodeRush.Language);
			}
			IElement scope;
			if (declaration.Visibility == MemberVisibility.Private)
			{
				scope = declaration.Parent;
			}
			else
			{
				scope = DevExpress.CodeRush.Core.CodeRush.Source.ActiveSolution;
			}
			IElementCollection references = null;

			try
			{
				references = _ReferenceSearcher.FindLiteReferences(scope, declaration);
			}
			catch
			{}

			if (references == null)
			{
				return 0;
			}
			return references.Count;
		}

		private void referenceCountMetric_GetMetricValue(object sender, DevExpress.CodeRush.Extensions.GetMetricValueEventArgs e)
		{
			// Anything that is not a Member gets no value.
			if (!(e.LanguageElement is Member))
			{
				return;
			}

			Member element = (Member)e.LanguageElement;
			e.Value = GetReferenceCount(element);
		}

		/// <summary>
		/// Accepts every element as valid for a metric.
		/// </summary>
		public void CommonMetricHandler(object sender, DevExpress.CodeRush.Extensions.ValidMetricEventArgs e)
		{
			e.IsValid = true;
		}

		/// <summary>
		/// Valid only when the element is a TypeDeclaration; any other element, including null, is
		/// rejected.
		/// </summary>
		public void TypeMetricHandler(object sender, DevExpress.CodeRush.Extensions.ValidMetricEventArgs e)
		{

			LanguageElement element = e.LanguageElement as TypeDeclaration;
			if (element == null)
			{
				e.IsValid = false;
				return;
			}
			e.IsValid = true;
		}
        
		private void LCOM_GetMetricValue(object sender, DevExpress.CodeRush.Extensions.GetMetricValueEventArgs e)
		{
			// LCOM works on the ITypeElement itself, so only non-type elements are skipped.
			var parameter = e.LanguageElement as ITypeElement;
			if (parameter == null)
				return;

			int result = LackCohesionOfMethods.GetFastValue(parameter);
			e.Value = result;
			
		}

		private void DITMetric_GetMetricValue(object sender, DevExpress.CodeRush.Extensions.GetMetricValueEventArgs e)
		{
			var parameter = e.LanguageElement as ITypeElement;
			if (parameter == null)
				return;

			// The remaining type metrics need the parsed TypeDeclaration, so an ITypeElement that
			// does not map to one is skipped.
			var typeDeclaration = parameter.ToLanguageElement() as TypeDeclaration;
			if (typeDeclaration == null)
				return;

			// Depth of inheritance comes from the same helper class as the NMI and PMI counts.
			int result = NumbersOfMethodsInherited.GetDITValue(typeDeclaration);
			e.Value = result;
		}

		private void NOCMetric_GetMetricValue(object sender, DevExpress.CodeRush.Extensions.GetMetricValueEventArgs e)
		{
			var parameter = e.LanguageElement as ITypeElement;
			if (parameter == null)
				return;

			var typeDeclaration = parameter.ToLanguageElement() as TypeDeclaration;
			if (typeDeclaration == null)
				return;

			int result = NumberOfChildren.GetValue(typeDeclaration);
			e.Value = result;
		}

		private void NMIMetric_GetMetricValue(object sender, DevExpress.CodeRush.Extensions.GetMetricValueEventArgs e)
		{
			var parameter = e.LanguageElement as ITypeElement;
			if (parameter == null)
				return;

			var typeDeclaration = parameter.ToLanguageElement() as TypeDeclaration;
			if (typeDeclaration == null)
				return;

			var result = NumbersOfMethodsInherited.GetValue(typeDeclaration);
			e.Value = result;
		}

		private void PrIMMetric_GetMetricValue(object sender, DevExpress.CodeRush.Extensions.GetMetricValueEventArgs e)
		{
			var parameter = e.LanguageElement as ITypeElement;
			if (parameter == null)
				return;

			var typeDeclaration = parameter.ToLanguageElement() as TypeDeclaration;
			if (typeDeclaration == null)
				return;
			var result = NumberOfPrivateInstanceMethods.GetValue(typeDeclaration);
			e.Value = result;
		}

		private void PMIMetric_GetMetricValue(object sender, DevExpress.CodeRush.Extensions.GetMetricValueEventArgs e)
		{
			var parameter = e.LanguageElement as ITypeElement;
			if (parameter == null)
				return;

			var typeDeclaration = parameter.ToLanguageElement() as TypeDeclaration;
			if (typeDeclaration == null)
				return;

			var result = NumbersOfMethodsInherited.GetPMIValue(typeDeclaration);
			e.Value = result;
		}


		#endregion
    }



	

}
