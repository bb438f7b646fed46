/*
 * Either requests news catalogs by name or takes an already received StartNewsResponse, then
 * supplies URLs to display and records when displayed URLs were shown.
 */
using System.Collections.Generic;

namespace online.client.services.news
{
    using online.client.bootstrap;
    using online.common.services.news;
    
    public interface INewsClient
    {
        void Start(StartNewsResponse resp);
        IServiceRequest<StartNewsResponse> Start(string[] newsCatalogNames);
        List<string> GetNewsURLToDisplay(string[] catalogNames = null);
        void UpdateDisplayedNewsShownTime(List<string> displayedUrls);
    }

}
