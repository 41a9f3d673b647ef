/*
 * Loads the full customer list from the "customer/" endpoint through a shared YummyWebApiClient.
 */
using Yummy.Types;
using System;
using System.Collections.Generic;
using Yummy.List;
using Yummy.Serialisation;
using System.Threading.Tasks;


namespace Yummy.Client.Sales
{
    /// <summary>
    /// CustomerQuery is for querying the Customer system of a remote serv
    /// </summary>
    public class CustomerWebQuery : ICustomerQuery
    {
        const string customerPath = "customer/";

        readonly YummyWebApiClient webapi;

        public CustomerWebQuery(YummyWebApiClient api)
        {
            webapi = api;
        }

        public async Task<IEnumerable<Customer>> GetAllAsync()
        {
            var responseMessage = await webapi.GetResultMessageAsync<IEnumerable<Customer>>($"{customerPath}");
            // A failed response yields an empty list, so callers can't tell a failure apart from
            // having no customers.
            if (responseMessage.Success)
                return responseMessage.Result;
            else
                return new List<Customer>();
        }
    }
}
