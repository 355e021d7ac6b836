/*
 * Flat, settable copy of an IProductionProfile for writing to and reading from JSON. The copy
 * constructor takes the profile's fields one by one. The empty constructor leaves everything at
 * its default except ContentType, so a serializer can fill the rest through the setters.
 */
using System;
using Dorvorio.Shared.Models.Generic.AuditInfo;
using Dorvorio.Shared.Models.Generic.Currency;
using Dorvorio.Shared.Models.Generic.Time;
using Dorvorio.Shared.Models.Internal;
using Dorvorio.Shared.Models.ProductionProfiles;

namespace Dorvorio.Core.Portfolio
{
    /// <summary>
    /// Stored form of a production profile (its MetaData.json). Searches match on ContentType,
    /// ReferenceContentId, Name and ParentSet, the id of the profile set.
    /// </summary>
    public class ProductionProfileDto
    {
        /// <summary>
        /// The initialiser runs for both constructors, so every instance carries the production
        /// profile content type unless a reader overwrites it.
        /// </summary>
        public string ContentType { get; set; } = ContentTypeConstants.ProductionProfile;
        public Guid ContentId { get; set; }
        public string ReferenceContentType { get; set; }
        public Guid ReferenceContentId { get; set; }
        public string ReferenceDataType { get; set; }
        public string ReferenceContentName { get; set; }
        public string Source { get; set; }
        public string OriginalFileName { get; set; }
        public string SheetName { get; set; }
        public int SheetNumber { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Filled from the profile's ProfileSet property; the name differs between profile and DTO.
        /// </summary>
        public Guid ParentSet { get; set; }
        public TimeUnit TimeUnit { get; set; }
        public CurrencyCode Currency { get; set; }
        public CurrencyUnit CurrencyUnit { get; set; }
        public ResourceClass ResourceClass { get; set; }
        public ProjectCategory ProjectCategory { get; set; }
        public ProductionValues ProductionValues { get; set; }
        public CashFlowValues CashFlowValues { get; set; }
        public EmissionValues EmissionValues { get; set; }
        public AuditInfoDto AuditInfo { get; set; }

        public ProductionProfileDto()
        {
        }

        public ProductionProfileDto(IProductionProfile profile)
        {
            ContentId = profile.ContentId;
            ReferenceContentType = profile.ReferenceContentType;
            ReferenceContentId = profile.ReferenceContentId;
            ReferenceDataType = profile.ReferenceDataType;
            ReferenceContentName = profile.ReferenceContentName;
            Source = profile.Source;
            OriginalFileName = profile.OriginalFileName;
            SheetName = profile.SheetName;
            SheetNumber = profile.SheetNumber;
            Name = profile.Name;
            ParentSet = profile.ProfileSet;
            TimeUnit = profile.TimeUnit;
            Currency = profile.Currency;
            CurrencyUnit = profile.CurrencyUnit;
            ResourceClass = profile.ResourceClass;
            ProjectCategory = profile.ProjectCategory;
            // These are as-casts, so a values object that is not one of these concrete types, or a
            // subtype of one, ends up null here instead of throwing.
            ProductionValues = profile.ProductionValues as ProductionValues;
            CashFlowValues = profile.CashFlowValues as CashFlowValues;
            EmissionValues = profile.EmissionValues as EmissionValues;
            // Audit info is wrapped in its DTO only when present; null stays null.
            AuditInfo = profile.AuditInfo != null ? new AuditInfoDto(profile.AuditInfo) : null;
        }
    }
}
