/*
 * Declares a collection of news items loaded from a file and saved to a destination, readable by
 * index, source or provider. ToggleFeedSource and SortItemsByDate return lists.
 * GetAllItemsByProvider uses params, so it accepts any number of providers, including none.
 */
using System.Collections.Generic;
using Dorvorio.Pres.MonoBehaviours.UI.Panels.NewsItemsData;
using UnityEngine;
using DataType = Dorvorio.Shared.Models.Internal.DataManagement.DataType;

/*
Interface for managing a collection of featured news items.
*/

namespace Dorvorio.Core.NewsFeed
{
    public interface INewsFeedManager
    {
         void LoadNewsItemsFromFile(string source);
         void SaveNewsItemsData(string destination);
         void AddNewsItem(NewsItemData newsItem);
         string[] AvailableNewsItemProperties { get; }
         int GetNumberOfNewsItems();
         NewsItemData GetNewsItem(int index);
         List<NewsItemData> GetAllNewsItems();
         List<NewsItemData> GetNewsItemsBySource(string source);
         
         List<NewsItemData> ToggleFeedSource(string source, bool show);
         List<NewsItemData> SortItemsByDate();

         List<NewsItemData> GetAllItemsByProvider(params string[] providers);
         Dictionary<string, Texture2D> LogosDictionary();
    }
}
