/*
 * Builds example filter groups and saved filters for the filter system. Group factories return a
 * FilterGroup with a fixed Guid and display name. Filter factories build an array of query
 * parameters, wrap each one as selected, and pass them to a FilterNew constructor along with a
 * title, description, data type, content-type list, group id and audit info. Every filter starts
 * with two parameters: one picks the record kind ("ContentType") and one picks the referenced
 * content type; any further parameters narrow the match on fields of that record. No state is kept
 * between calls, so the methods can be called in any order.
 */
using System;
using System.Collections.Generic;
using Dorvorio.Core.Filters;
using Dorvorio.Shared.Models;
using Dorvorio.Shared.Models.Generic.AuditInfo;
using Dorvorio.Shared.Models.Internal;
using Dorvorio.Shared.Models.Internal.DataManagement;

namespace Dorvorio.Pres.Content
{
    /// <summary>
    /// Builds sample filter groups and saved filters. Each call creates a new filter instance with
    /// a fresh id and current timestamps.
    /// </summary>
    public static class NewFilterSystemExamples
    {
        /// <summary>
        /// Group ids are fixed so groups and filters keep matching across sessions;
        /// ContentIsOilFilter and later filters point at this NPD id.
        /// </summary>
        public static FilterGroup NpdFilterGroup()
        {
            return new FilterGroup(Guid.Parse("c263870d-699f-494d-b8fb-c02b8650439b"), "NPD");
        }

        /// <summary>
        /// Each group factory builds a new FilterGroup on every call, and only the Guid and name
        /// stay the same from one call to the next.
        /// </summary>
        public static FilterGroup RwiFilterGroup()
        {
            return new FilterGroup(Guid.Parse("92c43882-ff27-463e-abf2-9896b1d82f99"), "RWI");
        }

        public static FilterGroup AdvancedGroup()
        {
            return new FilterGroup(Guid.Parse("74871e85-4853-4cf2-a43d-c24ef905d789"), "Advanced");
        }

        public static FilterGroup JallatorGroup()
        {
            return new FilterGroup(Guid.Parse("57d691a7-3783-40cd-97e3-ad60ad96cd78"), "JALLATOR");
        }

        public static FilterGroup DiskosGroup()
        {
            return new FilterGroup(Guid.Parse("9a816dd6-4d87-46eb-a250-3fe9ae3148b3"), "Diskos");
        }

        public static FilterGroup BELNEZAGroup()
        {
            return new FilterGroup(Guid.Parse("265f3932-8067-4b6e-bec8-b323f850f816"), "BELNEZA");
        }

        public static FilterNew HasDocumentsFilter(string contentType, DataType dataType)
        {
            // The first two parameters limit results to document references whose referenced
            // content type matches.
            var fields = new[]
            {
                new QueryParameter("and", "ContentType", "=", ContentTypeConstants.DocRef),
                new QueryParameter("and", "ReferenceContentType", "=", contentType),
            };
            // Every parameter is wrapped as selected (true), so all conditions apply when the
            // filter runs.
            var queryParameters = new List<SelectedFilterParameters>();
            for (int i = 0; i < fields.Length; i++)
            {
                queryParameters.Add(new SelectedFilterParameters(fields[i], true));
            }

            // Passes Guid.Empty as the group id, while the FilterData-based filters below pass
            // NpdFilterGroup's id. The two AuditInfo timestamps come from separate DateTime.Now
            // reads, so they can differ very slightly.
            var filter = new FilterNew(Guid.NewGuid(),
                "Has Documents",
                "Finds all " + contentType + " that have one or more documents.",
                dataType,
                new List<string>() { contentType },
                Guid.Empty,
                queryParameters,
                new AuditInfo("Dorvorio", DateTime.Now, DateTime.Now)
            );
            return filter;
        }

        /// <summary>
        /// Adds "Extension" and "Tag" equality conditions, both joined with "and", to the two
        /// document-reference parameters used by HasDocumentsFilter. The extension and tag strings
        /// go into the query unchanged, so a null argument becomes a null comparison value.
        /// </summary>
        public static FilterNew HasDocumentsWithExtensionAndTagFilter(string contentType, DataType dataType, string extension, string tag)
        {
            var fields = new[]
            {
                new QueryParameter("and", "ContentType", "=", ContentTypeConstants.DocRef),
                new QueryParameter("and", "ReferenceContentType", "=", contentType),
                new QueryParameter("and", "Extension", "=", extension),
                new QueryParameter("and", "Tag", "=", tag),
            };
            var queryParameters = new List<SelectedFilterParameters>();
            for (int i = 0; i < fields.Length; i++)
            {
                queryParameters.Add(new SelectedFilterParameters(fields[i], true));
            }

            var filter = new FilterNew(Guid.NewGuid(),
                "Has Documents with tag and extension",
                "Finds all " + contentType + " that have one or more documents with a certain tag or extension.",
                dataType, new List<string>() { contentType },
                Guid.Empty, queryParameters,
                new AuditInfo("Dorvorio", DateTime.Now, DateTime.Now)
            );
            return filter;
        }

        public static FilterNew ContentIsOilFilter(string contentType, DataType dataType)
        {
            // Unlike the document filters, these filters match records whose ContentType is the
            // literal "FilterData" and compare a field under FilterValues. Here
            // "FilterValues.Content" must equal "OIL" exactly as written.
            var fields = new[]
            {
                new QueryParameter("and", "ContentType", "=", "FilterData"),
                new QueryParameter("and", "ReferenceContentType", "=", contentType),
                new QueryParameter("and", "FilterValues.Content", "=", "OIL"),
            };
            var queryParameters = new List<SelectedFilterParameters>();
            for (int i = 0; i < fields.Length; i++)
            {
                queryParameters.Add(new SelectedFilterParameters(fields[i], true));
            }

            // The title and description are built from the contentType string; for example,
            // contentType "NpdField" gives the title "Get NpdField producing OIL".
            var filter = new FilterNew(Guid.NewGuid(),
                "Get " + contentType + " producing OIL",
                "Get's all " + contentType + "s which produces OIL",
                dataType, new List<string>() { contentType },
                Guid.Parse("c263870d-699f-494d-b8fb-c02b8650439b"), queryParameters,
                new AuditInfo("Dorvorio", DateTime.Now, DateTime.Now)
            );
            return filter;
        }

        public static FilterNew DrillingOperatorAkerBpFilter(string contentType, DataType dataType)
        {
            // The fourth parameter is joined with "or" rather than "and". How it combines with the
            // three "and" entries is decided by whatever evaluates the parameter list, not by this
            // method.
            var fields = new[]
            {
                new QueryParameter("and", "ContentType", "=", "FilterData"),
                new QueryParameter("and", "ReferenceContentType", "=", contentType),
                new QueryParameter("and", "FilterValues.DrillingOperator", "=", "Aker BP ASA"),
                new QueryParameter("or", "FilterValues.DrillingOperator", "=", "Equinor Energy ASA"),
            };
            var queryParameters = new List<SelectedFilterParameters>();
            for (int i = 0; i < fields.Length; i++)
            {
                queryParameters.Add(new SelectedFilterParameters(fields[i], true));
            }

            // The description interpolates the DataType enum value rather than the contentType
            // string, so it shows the enum member's name.
            var filter = new FilterNew(Guid.NewGuid(),
                "Drilling Operator is Aker BP",
                $"Get's all {dataType} where Aker BP is the operator",
                dataType, new List<string>() { contentType },
                Guid.Parse("c263870d-699f-494d-b8fb-c02b8650439b"), queryParameters,
                new AuditInfo("Dorvorio", DateTime.Now, DateTime.Now)
            );
            return filter;
        }

        public static FilterNew EquinorIsLicenseesFilter(string contentType, DataType dataType)
        {
            // The third entry is an ArrayContainsQueryParameter, which takes no comparison
            // operator and tests "FilterValues.Licensees" against a single value. It is still
            // wrapped as selected in the loop below, like the other entries.
            var fields = new[]
            {
                new QueryParameter("and", "ContentType", "=", "FilterData"),
                new QueryParameter("and", "ReferenceContentType", "=", contentType),
                new ArrayContainsQueryParameter("and", "FilterValues.Licensees", "Equinor Energy ASA")
            };
            var queryParameters = new List<SelectedFilterParameters>();
            for (int i = 0; i < fields.Length; i++)
            {
                queryParameters.Add(new SelectedFilterParameters(fields[i], true));
            }

            var filter = new FilterNew(Guid.NewGuid(),
                "Equinor is licensee",
                $"Finds all {dataType} where Equinor Energy is a licensee",
                dataType, new List<string>() { contentType },
                Guid.Parse("c263870d-699f-494d-b8fb-c02b8650439b"), queryParameters,
                new AuditInfo("Dorvorio", DateTime.Now, DateTime.Now));
            return filter;
        }


        /// <summary>
        /// Takes no arguments, because the data type, the content-type list and the
        /// "ReferenceContentType" value are all fixed to NpdField.
        /// </summary>
        public static FilterNew FieldWithRemainingReservesBetweenXandYFilter()
        {
            // The SubQueryParameter nests two conditions as a single "and" entry, so the loop
            // below wraps three items rather than four, and the nested pair is selected as one.
            // Both bounds are strict (">" and "<"): a value of 10 passes, while a value of exactly
            // 5 or 15 does not. The bounds are passed as the strings "5" and "15", and how they
            // are compared is left to whatever evaluates the query.
            var fields = new[]
            {
                new QueryParameter("and", "ContentType", "=", "FilterData"),
                new QueryParameter("and", "ReferenceContentType", "=", "NpdField"),
                new SubQueryParameter("and", new []
                {
                    new QueryParameter("and", "FilterValues.Reserves.OriginalRecoverableOil", ">", "5"),
                    new QueryParameter("and", "FilterValues.Reserves.OriginalRecoverableOil", "<", "15")
                })
            };
            var queryParameters = new List<SelectedFilterParameters>();
            for (int i = 0; i < fields.Length; i++)
            {
                queryParameters.Add(new SelectedFilterParameters(fields[i], true));
            }

            var filter = new FilterNew(Guid.NewGuid(),
                "Recoverable reserves between 0.5 and 1.2",
                "Get's all norwegian fields with original recoverable oil between 5 and 15 million Sm3.", DataType.NpdField,
                new List<string>() { "NpdField" },
                Guid.Parse("c263870d-699f-494d-b8fb-c02b8650439b"), queryParameters,
                new AuditInfo("Dorvorio", DateTime.Now, DateTime.Now)
            );
            return filter;
        }
    }
}
