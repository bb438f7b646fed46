namespace online.client.bootstrap
{
    /// <summary>
    /// Base of the service clients: builds their requests through the shared RequestFactory, the
    /// route and method coming from the request DTO's RhRoute attribute.
    /// </summary>
    public abstract class AbstractServiceClient
    {
        protected readonly RequestFactory requestFactory;

        protected AbstractServiceClient(RequestFactory requestFactory)
        {
            this.requestFactory = requestFactory;
        }

        protected IServiceRequest<TResp> CreatePostServiceRequest<TReq, TResp>()
        {
            return requestFactory.CreateServiceRequest<TReq, TResp>("POST");
        }

        protected IServiceRequest CreatePostServiceRequest<TReq>()
        {
            return requestFactory.CreateServiceRequest<TReq>("POST");
        }

        protected IServiceRequest<TResp> CreateGetServiceRequest<TReq, TResp>()
        {
            return requestFactory.CreateServiceRequest<TReq, TResp>("GET");
        }
    }
}
