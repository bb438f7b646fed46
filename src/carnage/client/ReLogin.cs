/*
 * One delegate produces a service request; the other receives such a producer, so a re-login
 * sequence can build the original request anew.
 */
using online.client.bootstrap;

namespace carnage.client
{
    public delegate IServiceRequest RequestMaker();
    public delegate void ReLoginSequence( RequestMaker originalRequestMaker );
}
