/*
 * Holds the data for a well-view build preview and builds it from a presentation slide.
 */
using Dorvorio.Models.ApplicationSettings.WellView;
using Dorvorio.Pres.Presentations;
using Dorvorio.Shared.Models.Generic.AuditInfo;
using Sirenix.Utilities;

namespace Dorvorio.Pres.MonoBehaviours.UI.Views.WellpathView.Entry {
    public class WellViewBuildModel {
        public string BuildName;
        public WellViewPreferences WellBuild;
        public AuditInfo Audit;
    }
    
    public static class WellViewBuildModelExtensions {
        
        public static WellViewBuildModel GetWellViewBuild(this Slide slide, string presentationName) {
            if (!slide.IsWellViewBuild) {
                // Only slides flagged as well-view builds can be converted; any other slide
                // throws.
                throw new System.NotSupportedException("This slide is not a well-view build");
            }

            var build = slide.NavigationProperties.WellViewSettings;
            // The wellbore list comes from the slide's map object identifiers and is written onto
            // the settings before they are wrapped.
            build.WellboreIdentifiers = slide.NavigationProperties.MapObjectIdentifiers;
            
            // With a presentation named "P" and a slide named "S", the name is "P:" and "S" on two
            // lines. A blank presentation name gives just "S".
            return new WellViewBuildModel() {
                BuildName = presentationName.IsNullOrWhitespace() ? slide.Name : presentationName + ":\n" + slide.Name,
                WellBuild = build,
                Audit = slide.AuditInfo
            };
        }
    }
}
