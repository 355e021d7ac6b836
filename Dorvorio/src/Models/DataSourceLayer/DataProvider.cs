/*
 * Holds a data provider's identity, names, homepage and logo for use at runtime. DataProviderDto
 * carries the same fields without the texture, as an IContentModel tagged with the content type
 * "DataProvider". A DataProvider is built either directly with a texture or from a
 * DataProviderDto, whose fields it copies. Equality and hashing for DataProvider use ContentId
 * alone, so two instances with the same id but different names count as equal and collide as hash
 * set entries or dictionary keys.
 */
using System;
using Dorvorio.Shared.Models.Internal.DataManagement;
using UnityEngine;

namespace Dorvorio.Models.DataSourceLayer
{
    public class DataProvider : IEquatable<DataProvider>
    {
        public Guid ContentId { get; }
        public string Name { get; }
        public string ShortName { get; }
        public string HomepageUrl { get; }
        public string LogoUrl { get; }
        public Texture2D Logo { get; }

        public DataProvider(Guid contentId, string name, string shortName, string homepageUrl, string logoUrl,
            Texture2D logo)
        {
            ContentId = contentId;
            Name = name;
            ShortName = shortName;
            HomepageUrl = homepageUrl;
            LogoUrl = logoUrl;
            Logo = logo;
        }

        /// <summary>
        /// Copies each descriptive field from the DTO; dto must not be null, since its members are
        /// read directly.
        /// </summary>
        public DataProvider(DataProviderDto dto)
        {
            ContentId = dto.ContentId;
            Name = dto.Name;
            ShortName = dto.ShortName;
            HomepageUrl = dto.HomepageUrl;
            LogoUrl = dto.LogoUrl;
            GetLogoFromLogoUrl();
        }

        private void GetLogoFromLogoUrl()
        {
            
        }

        public bool Equals(DataProvider other)
        {
            if (other is null) return false;
            if (ReferenceEquals(this, other)) return true;
            return ContentId.Equals(other.ContentId);
        }

        public override bool Equals(object obj)
        {
            if (obj is null) return false;
            if (ReferenceEquals(this, obj)) return true;
            // The exact type check means an instance of a derived class never equals a plain
            // DataProvider through this overload, even with the same ContentId.
            if (obj.GetType() != this.GetType()) return false;
            return Equals((DataProvider) obj);
        }

        public override int GetHashCode()
        {
            return ContentId.GetHashCode();
        }
    }

    public class DataProviderDto : IContentModel
    {
        public string ContentType => "DataProvider";
        public Guid ContentId { get; }
        public string Name { get; }
        public string ShortName { get; }
        public string HomepageUrl { get; }
        public string LogoUrl { get; }

        public DataProviderDto(Guid contentId, string name, string shortName, string homepageUrl, string logoUrl)
        {
            ContentId = contentId;
            Name = name;
            ShortName = shortName;
            HomepageUrl = homepageUrl;
            LogoUrl = logoUrl;
        }
    }
}
