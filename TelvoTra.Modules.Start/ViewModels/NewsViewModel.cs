/*
 * Exposes the news list to the view. It shows the items cached by NewsManager at once, then starts
 * a download that replaces them and rewrites the cache when new items arrive. NotifyUrlClicked
 * turns a click on a link into a NewsClickEvent that carries the matching item's fields.
 */
using System;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using Prism.Mvvm;
using Prism.Events;
using TelvoTra.Modules.Start.Models;
using System.Net.Http;
using System.Runtime.Serialization.Json;
using Prism.Regions;
using Prism.Logging;
using System.Reflection;
using TelvoTra.Infrastructure.Manager.UserTracking.Events;
using TelvoTra.Infrastructure.Manager.UserTracking.Models;
using SyvaRel;

namespace TelvoTra.Modules.Start.ViewModels
{
    public class NewsViewModel : BindableBase
    {
        private IEventAggregator _ea { get; set; }

        private ObservableCollection<DorrafenNews> news;
        public ObservableCollection<DorrafenNews> News 
        {
            get { return news; }
            set { SetProperty(ref news, value); }
        }

        private NewsManager newsManager;

        public NewsViewModel(IEventAggregator ea)
        {
            _ea = ea;
            Init();
        }

        private async Task UpdateNews()
        {
            // Only a result with at least one item replaces the list, so a failed or empty fetch
            // keeps the cached entries on screen.
            var news = await newsManager.UpdateNews();
            if( news != null && 
                news.items != null&& 
                news.items.Length > 0)
            {
                // The list is cleared and refilled in place, so the view stays bound to the same
                // collection instance.
                News.Clear();
                News.AddRange(news.items);

                // 更新に成功したときだけしか保存しない
                if(News != null && News.Count > 0)
                {
                    newsManager.SaveNews();
                }
            }
        }

        public void Init()
        {
            newsManager = NewsManager.Instance;
            News = new ObservableCollection<DorrafenNews>();
            if( newsManager.News != null)
            {
                // Fills the list from the cache before the network call finishes.
                News.AddRange(newsManager.News.items);
            }
           
            // Started without await, so the constructor returns at once and the list changes
            // later, when the download completes.
            UpdateNews();
        }
        internal void NotifyUrlClicked(string url)
        {
            // A url that is not in the list gives a negative index and publishes nothing. Index in
            // the event is the item's position in News.
            var idx = News.FindIndex(n => n.url == url);
            if (idx >= 0)
            {
                var target = News[idx];
                _ea.GetEvent<NewsClickEvent>().Publish(new NewsInfo()
                {
                    BgColor = target.typeBGColor,
                    Date = target.date,
                    ForeColor = target.typeFGColor,
                    Index = idx,
                    IsNew = target.isNew,
                    Title = target.title,
                    Type = target.type,
                    Url = target.url,
                });
            }
        }
    }
}
