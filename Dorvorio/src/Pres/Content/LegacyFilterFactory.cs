/*
 * Builds the fixed filter groups and filters for the content layer. Each filter is a LegacyFilter
 * made from several parts: an ID hashed from a text key by GetId, a display name, a DataType, a
 * group Guid, one or two arrays of QueryParameterDto clauses that all use the "and" connector, and
 * a FilterType. A filter joins a group by repeating that group factory's Guid literal, not by
 * calling the factory, and Guid.Empty matches none of the groups. Every method is static and
 * builds new objects on each call, and no state is kept between calls.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using Dorvorio.Core.Filters;
using Dorvorio.Models.API.Filter;
using Dorvorio.Shared.Models.API.Content;
using Dorvorio.Shared.Models.Internal;
using Dorvorio.Shared.Models.Internal.DataManagement;
using UnityEngine;

namespace Dorvorio.Pres.Content
{
    public static class LegacyFilterFactory
    {
        /// <summary>
        /// Turns a filter key into a stable Guid by hashing the key's bytes with MD5. The 16-byte
        /// digest fills a Guid exactly, so the same key always gives the same ID across runs.
        /// Renaming a key changes the ID and breaks any saved state that refers to the old one.
        /// </summary>
        private static Guid GetId(string s)
        {
            // A new MD5 instance is created and disposed on each call, so nothing is shared
            // between calls. A null key throws from GetBytes before any hashing. The hash is
            // case-sensitive, so "CompositeLogs" and "compositelogs" give different IDs.
            using(var md5 = MD5.Create())
            {
                // The bytes come from Encoding.Default, so the ID depends on that encoding as well
                // as the key text. Keys here are lower-case ASCII-style strings, and changing the
                // encoding changes the ID.
                var valBytes = md5.ComputeHash(System.Text.Encoding.Default.GetBytes(s));
                // The Guid(byte[]) constructor reads the first groups little-endian. The digest is
                // used as the raw byte layout, so the Guid's text form differs from the hex string
                // of the hash.
                return new Guid(valBytes);
            }
        }

        /// <summary>
        /// The NOD literal below is repeated in HasNodProductionProfilesFilter,
        /// IsWithinProspectFilter and HasRelinquishmentReportFilter.
        /// </summary>
        public static FilterGroup NodFilterGroup()
        {
            // The group IDs are fixed literals rather than values from GetId. Filters below repeat
            // these same literals to join a group, so any change here must also be made in every
            // filter that uses the literal.
            var filterGroup = new FilterGroup(Guid.Parse("c263870d-699f-494d-b8fb-c02b8650439b"), "NOD");

            return filterGroup;
        }        

        public static FilterGroup RwiFilterGroup()
        {
            // The RWI literal is repeated in every cuttings filter below, from
            // WellboreCuttingsReportFilter through WellboreCuttingsElementValueFilter.
            var filterGroup = new FilterGroup(Guid.Parse("92c43882-ff27-463e-abf2-9896b1d82f99"), "RWI");

            return filterGroup;
        }

        public static FilterGroup AdvancedGroup()
        {
            var filterGroup = new FilterGroup(Guid.Parse("74871e85-4853-4cf2-a43d-c24ef905d789"), "Advanced");

            return filterGroup;
        }

        public static FilterGroup JallatorGroup()
        {
            // The JALLATOR literal is repeated in HasJallatorBdBookData,
            // FieldHasJallatorProdProfileData and DiscoveryHasJallatorProdProfileData.
            var filterGroup = new FilterGroup(Guid.Parse("57d691a7-3783-40cd-97e3-ad60ad96cd78"), "JALLATOR");

            return filterGroup;
        }        

        public static FilterGroup DiskosGroup()
        {
            // The Diskos literal is repeated in WellboreCompositeLogFilter and
            // WellborePorPermFilter.
            var filterGroup = new FilterGroup(Guid.Parse("9a816dd6-4d87-46eb-a250-3fe9ae3148b3"), "Diskos");

            return filterGroup;
        }

        public static FilterGroup BELNEZAGroup()
        {
            // The BELNEZA literal is repeated only in WellboreBelnezaFilter.
            var filterGroup = new FilterGroup(Guid.Parse("265f3932-8067-4b6e-bec8-b323f850f816"), "BELNEZA");

            return filterGroup;
        }

        public static FilterGroup CustomFilterGroup()
        {
            var filterGroup = new FilterGroup(Guid.Parse("b9d2d244-1386-446b-9280-b86e73980f24"), "Custom");

            return filterGroup;
        }

        /// <summary>
        /// Matches DocRef content whose ReferenceContentType equals the contentType argument.
        /// Because only dataType shapes the key, two calls with different contentTypes but the same
        /// DataType give filters with equal IDs. Guid.Empty places the filter in none of the groups
        /// defined above.
        /// </summary>
        public static LegacyFilter HasDocumentsFilter(string contentType, DataType dataType)
        {
            var filterQuery = new QueryParameterDto[]
            {
                new QueryParameterDto("and", "ContentType", "=", ContentTypeConstants.DocRef),
                new QueryParameterDto("and", "ReferenceContentType", "=", contentType),
            };

            // The key is built from the lower-cased enum name. For a DataType of Wellbores this
            // gives "wellbores_has_documents". The contentType argument is not part of the key.
            var filter = new LegacyFilter(
                GetId(dataType.ToString().ToLower() + "_has_documents"),
                "Has Documents",
                dataType, Guid.Empty, filterQuery, FilterType.Boolean
            );

            // Every Boolean filter here sets the same two labels, which are shown for the true and
            // false states.
            filter.AddSetting("TrueLabel", "has");
            filter.AddSetting("FalseLabel", "has not");

            return filter;
        }        

        /// <summary>
        /// Belongs to the NOD group, whose literal is repeated from NodFilterGroup.
        /// </summary>
        public static LegacyFilter HasNodProductionProfilesFilter(string contentType, DataType dataType)
        {
            // The Source clause compares against an exact literal, so only records carrying
            // exactly that source text match. The third clause ties the profiles to the given
            // contentType.
            var filterQuery = new QueryParameterDto[]
            {
                new QueryParameterDto("and", "ContentType", "=", ContentTypeConstants.ProductionProfile),
                new QueryParameterDto("and", "Source", "=", "Norwegian Offshore Directorate"),
                new QueryParameterDto("and", "ReferenceContentType", "=", contentType),
            };

            // ToLower uses the current culture, so the key text, and with it the ID, can differ
            // under a culture with other casing rules. An undefined enum value prints as its
            // number: (DataType)7 gives the key "7_has_production_profile".
            var filter = new LegacyFilter(
                GetId(dataType.ToString().ToLower() + "_has_production_profile"),
                "Has production profiles",
                dataType, Guid.Parse("c263870d-699f-494d-b8fb-c02b8650439b"), filterQuery, FilterType.Boolean
            );

            filter.AddSetting("TrueLabel", "has");
            filter.AddSetting("FalseLabel", "has not");

            return filter;
        }

        /// <summary>
        /// Adds Extension and Tag clauses to the HasDocumentsFilter query, but the key and display
        /// name are the same as in that method. For one DataType, every extension and tag pair
        /// therefore yields the same ID as HasDocumentsFilter.
        /// </summary>
        public static LegacyFilter HasDocumentsWithExtensionAndTagFilter(string contentType, DataType dataType, string extension, string tag)
        {
            var filterQuery = new QueryParameterDto[]
            {
                new QueryParameterDto("and", "ContentType", "=", ContentTypeConstants.DocRef),
                new QueryParameterDto("and", "ReferenceContentType", "=", contentType),
                new QueryParameterDto("and", "Extension", "=", extension),
                new QueryParameterDto("and", "Tag", "=", tag),
            };

            var filter = new LegacyFilter(
                GetId(dataType.ToString().ToLower() + "_has_documents"),
                "Has Documents",
                dataType, Guid.Empty, filterQuery, FilterType.Boolean
            );

            filter.AddSetting("TrueLabel", "has");
            filter.AddSetting("FalseLabel", "has not");

            return filter;
        }

        /// <summary>
        /// This filter is fixed to DataType.Wellbore and NpdWellbore content. Its key
        /// "isWithinProspect" has no DataType prefix and keeps its mixed case, because GetId does
        /// not lower-case keys.
        /// </summary>
        public static LegacyFilter IsWithinProspectFilter()
        {
            // The spatial clause carries only the "$VALUE$" token and no field name, unlike the
            // comparison clauses that name a field and an operator.
            var filterQuery = new QueryParameterDto[]
            {
                new QueryParameterDto("and", "ContentType", "=", "NpdWellbore"),
                new SpatialWithinQueryParameterDto("and", "$VALUE$")
            };

            var factorQuery = new QueryParameterDto[]
            {
                new QueryParameterDto("and", "ContentType", "=", "Prospect"),
            };

            // This constructor takes two query arrays. factorQuery lists the choosable values
            // (Prospect content), and filterQuery is the query applied once a value is picked.
            var filter = new LegacyFilter(
                GetId("isWithinProspect"),
                "Is within Prospect",
                DataType.Wellbore, Guid.Parse("c263870d-699f-494d-b8fb-c02b8650439b"), factorQuery, filterQuery, FilterType.Spatial
            );

            // The options are labelled from each prospect's properties.Name. Choosing "All
            // Prospects" clears the filter.
            filter.AddSetting("FilterKey", "properties.Name");
            filter.AddSetting("ResetKeyword", "All Prospects");

            return filter;
        }

        /// <summary>
        /// The ContentType clause uses the literal "DocumentReference" rather than
        /// ContentTypeConstants.DocRef, so it does not follow that constant if the constant
        /// changes. The matched document type comes from the Tag clause alone.
        /// </summary>
        public static LegacyFilter WellboreCompositeLogFilter()
        {
            var filterQuery = new QueryParameterDto[]
            {
                new QueryParameterDto("and", "ContentType", "=", "DocumentReference"),
                new QueryParameterDto("and", "ReferenceContentType", "=", "NpdWellbore"),
                new QueryParameterDto("and", "Tag", "=", "CompositeLog")
            };

            var filter = new LegacyFilter(
                GetId("CompositeLogs"),
                "Composite log",
                DataType.Wellbore, Guid.Parse("9a816dd6-4d87-46eb-a250-3fe9ae3148b3"), filterQuery, FilterType.Boolean
            );

            filter.AddSetting("TrueLabel", "has");
            filter.AddSetting("FalseLabel", "has not");

            return filter;
        }

        /// <summary>
        /// The six FilterData filters from here to WellboreCuttingsTocFilter differ only in key,
        /// display name and the FilterValues field. Their third clause compares that field to
        /// "$VALUE$". The HasDocuments-style Boolean queries have no such token.
        /// </summary>
        public static LegacyFilter WellboreCuttingsReportFilter()
        {
            var filterQuery = new QueryParameterDto[]
            {
                new QueryParameterDto("and", "ContentType", "=", "FilterData"),
                new QueryParameterDto("and", "ReferenceContentType", "=", "NpdWellbore"),
                new QueryParameterDto("and", "FilterValues.HasXrfAnalysisReport", "=", "$VALUE$")
            };

            // The key "cuttings_analysis" is what fixes this ID; the field name
            // HasXrfAnalysisReport plays no part in it.
            var filter = new LegacyFilter(
                GetId("cuttings_analysis"),
                "Report",
                DataType.Wellbore, Guid.Parse("92c43882-ff27-463e-abf2-9896b1d82f99"), filterQuery, FilterType.Boolean
            );
            
            filter.AddSetting("TrueLabel", "has");
            filter.AddSetting("FalseLabel", "has not");

            return filter;  
        }      

        public static LegacyFilter WellboreCuttingsXrfFilter()
        {
            var filterQuery = new QueryParameterDto[]
            {
                new QueryParameterDto("and", "ContentType", "=", "FilterData"),
                new QueryParameterDto("and", "ReferenceContentType", "=", "NpdWellbore"),
                new QueryParameterDto("and", "FilterValues.HasXrfLog", "=", "$VALUE$")
            };

            // The key "cuttings_xrf" differs from "cuttings_analysis", so this filter and the
            // report filter keep separate IDs even though both fields mention XRF.
            var filter = new LegacyFilter(
                GetId("cuttings_xrf"),
                "XRF",
                DataType.Wellbore, Guid.Parse("92c43882-ff27-463e-abf2-9896b1d82f99"), filterQuery, FilterType.Boolean
            );
            
            filter.AddSetting("TrueLabel", "has");
            filter.AddSetting("FalseLabel", "has not");

            return filter;            
        }    
        
        public static LegacyFilter WellboreCuttingsSpeccamFilter()
        {
            var filterQuery = new QueryParameterDto[]
            {
                new QueryParameterDto("and", "ContentType", "=", "FilterData"),
                new QueryParameterDto("and", "ReferenceContentType", "=", "NpdWellbore"),
                new QueryParameterDto("and", "FilterValues.HasSpeccam", "=", "$VALUE$")
            };

            // The display names of these cuttings filters are short labels such as "Speccam". They
            // read as entries under the RWI group, not as full descriptions.
            var filter = new LegacyFilter(
                GetId("cuttings_speccam"),
                "Speccam",
                DataType.Wellbore, Guid.Parse("92c43882-ff27-463e-abf2-9896b1d82f99"), filterQuery, FilterType.Boolean
            );

            filter.AddSetting("TrueLabel", "has");
            filter.AddSetting("FalseLabel", "has not");

            return filter;
        }   

        public static LegacyFilter WellboreCuttingsQemscanFilter()
        {
            var filterQuery = new QueryParameterDto[]
            {
                new QueryParameterDto("and", "ContentType", "=", "FilterData"),
                new QueryParameterDto("and", "ReferenceContentType", "=", "NpdWellbore"),
                new QueryParameterDto("and", "FilterValues.HasQemscan", "=", "$VALUE$")
            };

            // Same shape as the other FilterData filters. Only the FilterValues.HasQemscan field,
            // the key and the label change.
            var filter = new LegacyFilter(
                GetId("cuttings_qemscan"),
                "Qemscan",
                DataType.Wellbore, Guid.Parse("92c43882-ff27-463e-abf2-9896b1d82f99"), filterQuery, FilterType.Boolean
            );

            filter.AddSetting("TrueLabel", "has");
            filter.AddSetting("FalseLabel", "has not");

            return filter;
        }    

        public static LegacyFilter WellboreCuttingsXrdFilter()
        {
            var filterQuery = new QueryParameterDto[]
            {
                new QueryParameterDto("and", "ContentType", "=", "FilterData"),
                new QueryParameterDto("and", "ReferenceContentType", "=", "NpdWellbore"),
                new QueryParameterDto("and", "FilterValues.HasXrd", "=", "$VALUE$")
            };

            // All cuttings keys share the "cuttings_" prefix, and the suffix alone tells their IDs
            // apart.
            var filter = new LegacyFilter(
                GetId("cuttings_xrd"),
                "XRD",
                DataType.Wellbore, Guid.Parse("92c43882-ff27-463e-abf2-9896b1d82f99"), filterQuery, FilterType.Boolean
            );

            filter.AddSetting("TrueLabel", "has");
            filter.AddSetting("FalseLabel", "has not");

            return filter;
        }   

        public static LegacyFilter WellboreCuttingsTocFilter()
        {
            var filterQuery = new QueryParameterDto[]
            {
                new QueryParameterDto("and", "ContentType", "=", "FilterData"),
                new QueryParameterDto("and", "ReferenceContentType", "=", "NpdWellbore"),
                new QueryParameterDto("and", "FilterValues.HasToc", "=", "$VALUE$")
            };

            // This is the last of the six FilterData Boolean filters. Adding another one means a
            // new key, a new FilterValues field and the RWI literal.
            var filter = new LegacyFilter(
                GetId("cuttings_toc"),
                "TOC",
                DataType.Wellbore, Guid.Parse("92c43882-ff27-463e-abf2-9896b1d82f99"), filterQuery, FilterType.Boolean
            );

            filter.AddSetting("TrueLabel", "has");
            filter.AddSetting("FalseLabel", "has not");

            return filter;
        }  
        
        /// <summary>
        /// Matches document references by ".png" extension alone, with no tag clause.
        /// </summary>
        public static LegacyFilter WellboreCuttingsImageFilter()
        {
            var filterQuery = new QueryParameterDto[]
            {
                new QueryParameterDto("and", "ContentType", "=", ContentTypeConstants.DocRef),
                new QueryParameterDto("and", "ReferenceContentType", "=", "NpdWellbore"),
                new QueryParameterDto("and", "Extension", "=", ".png")
            };

            // Unlike the FilterData filters, the image filter queries DocRef content, so it
            // depends on document references existing, not on precomputed FilterValues flags.
            var filter = new LegacyFilter(
                GetId("cuttings_image"),
                "Image",
                DataType.Wellbore, Guid.Parse("92c43882-ff27-463e-abf2-9896b1d82f99"), filterQuery, FilterType.Boolean
            );

            filter.AddSetting("TrueLabel", "has");
            filter.AddSetting("FalseLabel", "has not");

            return filter;
        }

        /// <summary>
        /// The element code is spliced into the key, the display name and the field. For example,
        /// "Fe" gives the key "cuttingsElementFe", the name "Cuttings Element (Fe)" and the field
        /// "FilterValues.Fe". A null code concatenates as empty, giving the key "cuttingsElement"
        /// and the field "FilterValues.".
        /// </summary>
        public static LegacyFilter WellboreCuttingsElementValueFilter(string elementCode)
        {
            var filterQuery = new QueryParameterDto[]
            {
                new QueryParameterDto("and", "ContentType", "=", "FilterData"),
                new QueryParameterDto("and", "ReferenceContentType", "=", "NpdWellbore"),
                new QueryParameterDto("and", 
                new QueryParameterDto[]
                {
                    new QueryParameterDto("and", "FilterValues." + elementCode, "<", "$VALUE$"),
                    new QueryParameterDto("and", "FilterValues." + elementCode, ">", "$VALUE$"),
                })
            };

            // This query has no placeholder and is passed in the same position as factorQuery in
            // IsWithinProspectFilter. It selects the FilterData rows from which the range values
            // are taken.
            var filterValue = new QueryParameterDto[]
            {
                new QueryParameterDto("and", "ContentType", "=", "FilterData"),
                new QueryParameterDto("and", "ReferenceContentType", "=", "NpdWellbore"),
            };

            // This uses the two-array constructor with FilterType.Range. Each distinct element
            // code produces its own ID, so filters for several elements can exist side by side.
            var filter = new LegacyFilter(
                GetId("cuttingsElement" + elementCode),
                "Cuttings Element (" + elementCode +")",
                DataType.Wellbore, Guid.Parse("92c43882-ff27-463e-abf2-9896b1d82f99"), 
                filterValue, filterQuery, FilterType.Range
            );

            // The key matches the field used in the range clauses above, so the range and the
            // query point at the same value.
            filter.AddSetting("FilterKey", "FilterValues." + elementCode);

            return filter;
        }

        /// <summary>
        /// Matches WellboreData rows by their Type field. The "Diskos:" prefix in the display name
        /// is plain text and is not derived from the group.
        /// </summary>
        public static LegacyFilter WellborePorPermFilter()
        {
            var filterQuery = new QueryParameterDto[]
            {
                new QueryParameterDto("and", "ContentType", "=", "WellboreData"),
                new QueryParameterDto("and", "ReferenceContentType", "=", "NpdWellbore"),
                new QueryParameterDto("and", "Type", "=", "PorosityPermeability"),
            };

            var filter = new LegacyFilter(
                GetId("PorosityPermeability"),
                "Diskos: Por Perm",
                DataType.Wellbore, Guid.Parse("9a816dd6-4d87-46eb-a250-3fe9ae3148b3"), filterQuery, FilterType.Boolean
            );

            filter.AddSetting("TrueLabel", "has");
            filter.AddSetting("FalseLabel", "has not");

            return filter;
        }

        /// <summary>
        /// Same WellboreData shape as WellborePorPermFilter, but it matches on Source rather than
        /// Type. The key "belneza" has no DataType prefix.
        /// </summary>
        public static LegacyFilter WellboreBelnezaFilter()
        {
            var filterQuery = new QueryParameterDto[]
            {                
                new QueryParameterDto("and", "ContentType", "=", "WellboreData"),
                new QueryParameterDto("and", "ReferenceContentType", "=", "NpdWellbore"),
                new QueryParameterDto("and", "Source", "=", "BELNEZA"),
            };

            var filter = new LegacyFilter(
                GetId("belneza"),
                "Facies Map Browser",
                DataType.Wellbore, Guid.Parse("265f3932-8067-4b6e-bec8-b323f850f816"), filterQuery, FilterType.Boolean
            );

            filter.AddSetting("TrueLabel", "has");
            filter.AddSetting("FalseLabel", "has not");

            return filter;
        }

        public static LegacyFilter HasRelinquishmentReportFilter()
        {
            // Filters are built for the one fixed DataType and not taken as a parameter. The key
            // becomes "licences_has_relinquishment_report".
            var dataType = DataType.Licences;
            // The Tag clause must equal the exact upper-case string, including spaces, for a
            // document reference to match.
            var filterQuery = new QueryParameterDto[]
            {
                new QueryParameterDto("and", "ContentType", "=", ContentTypeConstants.DocRef),
                new QueryParameterDto("and", "ReferenceContentType", "=", "NpdLicence"),
                new QueryParameterDto("and", "Tag", "=", "LICENCE STATUS REPORT"),
            };

            // This is the only filter here built with the constructor that takes a list of
            // strings. The list holds "NpdLicence", which is the same value as the
            // ReferenceContentType clause above.
            var filter = new LegacyFilter(
                GetId(dataType.ToString().ToLower() + "_has_relinquishment_report"),
                "Has Relinquishment Report",
                dataType, new List<string>{ "NpdLicence" }, Guid.Parse("c263870d-699f-494d-b8fb-c02b8650439b"), filterQuery, FilterType.Boolean
            );

            filter.AddSetting("TrueLabel", "has");
            filter.AddSetting("FalseLabel", "has not");

            return filter;
        }

        public static LegacyFilter HasJallatorBdBookData()
        {
            // The key becomes "licences_has_jallator_data". The "licences" prefix is what
            // separates this ID from the Field and Discovery variants.
            var dataType = DataType.Licences;
            // Matches LicenceData rows from the given source that refer to NpdLicence. The Field
            // and Discovery variants instead query production-profile content.
            var filterQuery = new QueryParameterDto[]
            {
                new QueryParameterDto("and", "ContentType", "=", "LicenceData"),
                new QueryParameterDto("and", "Source", "=", "Quanorenn E&P Consulting"),
                new QueryParameterDto("and", "ReferenceContentType", "=", "NpdLicence"),
            };

            var filter = new LegacyFilter(
                GetId(dataType.ToString().ToLower() + "_has_jallator_data"),
                "Has JALLATOR BD Book data",
                dataType, Guid.Parse("57d691a7-3783-40cd-97e3-ad60ad96cd78"), filterQuery, FilterType.Boolean
            );

            filter.AddSetting("TrueLabel", "has");
            filter.AddSetting("FalseLabel", "has not");

            return filter;
        }

        /// <summary>
        /// The Field and Discovery variants share the "_has_jallator_data" suffix with
        /// HasJallatorBdBookData. The lower-cased DataType prefix is what keeps their IDs apart.
        /// </summary>
        public static LegacyFilter FieldHasJallatorProdProfileData()
        {
            // Unlike HasNodProductionProfilesFilter, this query has no ReferenceContentType
            // clause, so it selects profiles by content type and source only. The key becomes
            // "fields_has_jallator_data".
            var dataType = DataType.Fields;
            var filterQuery = new QueryParameterDto[]
            {
                new QueryParameterDto("and", "ContentType", "=", ContentTypeConstants.ProductionProfile),
                new QueryParameterDto("and", "Source", "=", "Quanorenn E&P Consulting"),
            };

            var filter = new LegacyFilter(
                GetId(dataType.ToString().ToLower() + "_has_jallator_data"),
                "Has production profiles",
                dataType, Guid.Parse("57d691a7-3783-40cd-97e3-ad60ad96cd78"), filterQuery, FilterType.Boolean
            );

            filter.AddSetting("TrueLabel", "has");
            filter.AddSetting("FalseLabel", "has not");

            return filter;
        }

        public static LegacyFilter DiscoveryHasJallatorProdProfileData()
        {
            // The query is identical to the Field variant. Only the DataType changes, which makes
            // the key "discoveries_has_jallator_data" and gives a separate ID. The display name
            // matches both other production-profile filters.
            var dataType = DataType.Discoveries;
            var filterQuery = new QueryParameterDto[]
            {
                new QueryParameterDto("and", "ContentType", "=", ContentTypeConstants.ProductionProfile),
                new QueryParameterDto("and", "Source", "=", "Quanorenn E&P Consulting"),
            };

            var filter = new LegacyFilter(
                GetId(dataType.ToString().ToLower() + "_has_jallator_data"),
                "Has production profiles",
                dataType, Guid.Parse("57d691a7-3783-40cd-97e3-ad60ad96cd78"), filterQuery, FilterType.Boolean
            );

            filter.AddSetting("TrueLabel", "has");
            filter.AddSetting("FalseLabel", "has not");

            return filter;
        }
    }
}
