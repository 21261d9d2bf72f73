using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using PelraVel.Helper;
using PelraVel.Models;

namespace PelraVel.Services
{
    /// <summary>
    /// Calls of the sales customer box to the web service at PELRAVEL_SERVICE_URL (the same base
    /// address as ServiceHelper). No call throws: a failed read gives an empty box, an empty text
    /// or null, and a failed post gives the error as its message.
    /// </summary>
    public static class SYLEROApiService
    {
        const string BoxPath = "api/SalesCustomerBox/";
        static readonly HttpClient client = new HttpClient();

        // Read at every call, so a changed setting takes effect at once.
        static string Url(string path)
        {
            return ServiceHelper.BaseAddress + BoxPath + path;
        }

        static async Task<string> GetText(string path)
        {
            try
            {
                using (var response = await client.GetAsync(Url(path)).ConfigureAwait(false))
                {
                    if (!response.IsSuccessStatusCode)
                        return "";
                    return await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                }
            }
            catch (Exception)
            {
                return "";
            }
        }

        static async Task<string> PostHeader(string path, SaleHeader header)
        {
            try
            {
                var content = new StringContent(JsonConvert.SerializeObject(header), Encoding.UTF8, "application/json");
                using (var response = await client.PostAsync(Url(path), content).ConfigureAwait(false))
                {
                    return await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                }
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        public static async Task<SalesCustomerBox> GetSalesCustomerBox()
        {
            string json = await GetText("").ConfigureAwait(false);
            try
            {
                return JsonConvert.DeserializeObject<SalesCustomerBox>(json) ?? new SalesCustomerBox();
            }
            catch (Exception)
            {
                return new SalesCustomerBox();
            }
        }

        public static Task<string> GetCustomerAccNo(int customerId)
        {
            return GetText("CustomerAccNo/" + customerId);
        }

        /// <summary>
        /// The alert keyword of a status or building status id: AlertMessage, Reason, Model,
        /// Closed, Yes, or another word when it has none.
        /// </summary>
        public static Task<string> GetAutoStatusBoxAlertSO(int statusId)
        {
            return GetText("StatusAlert/" + statusId);
        }

        public static async Task<SaleHeader> GetSaleHeaderDetails(int saleHeaderId)
        {
            string json = await GetText("Header/" + saleHeaderId).ConfigureAwait(false);
            try
            {
                return JsonConvert.DeserializeObject<SaleHeader>(json);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Creates the enquiry when its SaleHeaderId is empty, 0 or -1, else updates it; the reply
        /// is the service's message.
        /// </summary>
        public static Task<string> SaveSaleHeader(SaleHeader header)
        {
            return PostHeader("SaveHeader", header);
        }

        public static Task<string> SubmitSaleHeader(SaleHeader header)
        {
            return PostHeader("SubmitHeader", header);
        }
    }
}
