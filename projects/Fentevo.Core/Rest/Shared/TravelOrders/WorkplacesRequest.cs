/*
 * Input for one workplace: its codes, title, tariff class, salary grade range and validity period.
 */
using System;
using Fentevo.Domain;
using System.Text.Json.Serialization;

namespace Fentevo.Rest.Shared.TravelOrders
{
    public class WorkplacesRequest
    {
        /// <summary>
        /// JsonPropertyName fixes each JSON name to the exact property casing, so a camelCase
        /// naming policy in System.Text.Json does not rename these fields.
        /// </summary>
        [JsonPropertyName("Id")]
        public int Id { set; get; }
        [JsonPropertyName("WorkplaceCode")]
        public string WorkplaceCode { set; get; }
        [JsonPropertyName("EscoCode")]
        public string EscoCode { set; get; }
        [JsonPropertyName("Title")]
        public string Title { set; get; }
        [JsonPropertyName("TariffClass")]
        public TariffClasses TariffClass { set; get; }
        [JsonPropertyName("SalaryGradeMin")]
        public int SalaryGradeMin { set; get; }
        [JsonPropertyName("SalaryGradeMax")]
        public int SalaryGradeMax { set; get; }
        /// <summary>
        /// Both dates are non-nullable, so an omitted value deserializes as DateTime.MinValue.
        /// </summary>
        [JsonPropertyName("ValidityFrom")]
        public DateTime ValidityFrom { set; get; }
        [JsonPropertyName("ValidityTo")]
        public DateTime ValidityTo { set; get; }

    }
}
