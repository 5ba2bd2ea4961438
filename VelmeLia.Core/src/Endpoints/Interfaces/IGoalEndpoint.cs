/*
 * Refit client that fetches one vendor's monthly Goal, sending the vendor id as the iVendedorId
 * query parameter.
 */
using Refit;
using VelmeLia.Core.Models;
using System.Threading.Tasks;

namespace VelmeLia.Core.Endpoints.Interfaces
{
    public interface IGoalEndpoint
    {
        [Get("/VendasMobile.wso/fEnviaMetaMesVendedor/JSON?iVendedorId={vendor}")]
        Task<Goal> Get(int vendor);
    }
}
