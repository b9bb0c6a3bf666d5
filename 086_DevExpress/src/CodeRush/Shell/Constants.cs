/*
 * Holds the fixed identifiers the marker code depends on: a package id, a marker service id, and
 * one id per custom marker kind, plus two plain text values. For most ids there is a string
 * constant and, beside it, a read-only Guid parsed from the same text, so a change to one must be
 * copied to the other. TextMarkerFactory maps each TextMarkerType to one of the Guid fields and
 * asks the text manager for the numeric marker type registered under it.
 */
namespace DevExpress.CodeRush.Shell
{
    using System;

    internal static class Constants
    {
        /// <summary>
        /// Kept as a const string so it can appear where only compile-time constants are allowed,
        /// such as attribute arguments; a Guid can never be const, hence the separate read-only
        /// fields.
        /// </summary>
        public const string PackageId = "6D4F95BF-DA9F-4bb5-8D95-566F3F7BC84B";
        public const string MarkerServiceId = "B3752AD7-A9A6-41ec-A9C2-CB0607BA1A49";
        /// <summary>
        /// Parsed once when the class is first used; a malformed string here would throw at that
        /// point instead of at the lookup.
        /// </summary>
        public static readonly Guid IID_MarkerServiceId = new Guid("B3752AD7-A9A6-41ec-A9C2-CB0607BA1A49");
        public const string OnTheFlyErrorMarkerId = "44B08A0F-A4C5-43ba-81B9-39EAC1ECB1BC";
        public static readonly Guid IID_OnTheFlyErrorMarkerId = new Guid("44B08A0F-A4C5-43ba-81B9-39EAC1ECB1BC");
        public const string OnTheFlyWarningMarkerId = "44B08A0F-A4C5-43ba-8F39-90474DE6EFA5";
        public static readonly Guid IID_OnTheFlyWarningMarkerId = new Guid("44B08A0F-A4C5-43ba-8F39-90474DE6EFA5");
        public const string OnTheFlyHintMarkerId = "44B08A0F-A4C5-43ba-B148-EAB4B36CBC42";
        public static readonly Guid IID_OnTheFlyHintMarkerId = new Guid("44B08A0F-A4C5-43ba-B148-EAB4B36CBC42");
        public const string CodeSmellLightMarkerId = "44B08A0F-A4C5-43ba-A84C-7CC8F597E15E";
        public static readonly Guid IID_CodeSmellLightMarkerId = new Guid("44B08A0F-A4C5-43ba-A84C-7CC8F597E15E");
        public const string CodeSmellModerateMarkerId = "44B08A0F-A4C5-43ba-B75B-378EAEA4AC52";
        public static readonly Guid IID_CodeSmellModerateMarkerId = new Guid("44B08A0F-A4C5-43ba-B75B-378EAEA4AC52");
        public const string CodeSmellSevereMarkerId = "44B08A0F-A4C5-43ba-8288-98B6FEB52FC6";
        public static readonly Guid IID_CodeSmellSevereMarkerId = new Guid("44B08A0F-A4C5-43ba-8288-98B6FEB52FC6");
        public const string DeadCodeMarkerId = "44B08A0F-A4C5-43ba-BF7C-FD0DC4F82247";
        public static readonly Guid IID_DeadCodeMarkerId = new Guid("44B08A0F-A4C5-43ba-BF7C-FD0DC4F82247");
        public const string DuplicateCodeMarkerId = "0CA33EA0-A6D2-46ce-B67E-21EFEDBB9B13";
        public static readonly Guid IID_DuplicateCodeMarkerId = new Guid("0CA33EA0-A6D2-46ce-B67E-21EFEDBB9B13");
        public const string OfficialName = "CodeRush for Visual Studio";
        public const string ProductId = "2.2";
    }
}
