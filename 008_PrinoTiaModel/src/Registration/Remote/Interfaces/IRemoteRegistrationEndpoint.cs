using PrinoTia.Model.Registration.Remote.Enums;
using PrinoTia.Model.Registration.Remote.Models;
using System.Threading.Tasks;

namespace PrinoTia.Model.Registration.Remote.Interfaces
{
    public interface IRemoteRegistrationEndpoint
    {
        Task<RemoteEndpointResponse> Request(RemoteEndpointRequest request, RemoteRequestType remoteRequestType);
    }
}
