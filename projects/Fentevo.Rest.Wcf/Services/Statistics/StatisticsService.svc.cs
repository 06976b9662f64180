/*
 * Declares the WCF REST contract for statistics. It covers listing statistics and their settings,
 * saving and deleting them, icons, and statistic groups, all under /ta/statistics/ as XML through
 * XmlSerializer. Two further operations under /EBol/ handle reason statistics as JSON instead.
 * Several list routes take no parameter, while mutations use separate request types for single
 * statistics and for groups.
 */
using System.ServiceModel;
using System.ServiceModel.Web;

namespace Fentevo.Rest.Services.Statistics
{
    [ServiceContract]
    internal interface IStatisticsService
    {
        /// <summary>
        /// This route and the next two take no parameter and all return
        /// StatisticsListServiceResponse. They differ only by route.
        /// </summary>
        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/ta/statistics/getall")]
        StatisticsListServiceResponse StatisticsGetAll();

        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/ta/statistics/getallstatcalcsettings")]
        StatisticsListServiceResponse GetAllStatCalcSettings();

        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/ta/statistics/getfundstatistics")]
        StatisticsListServiceResponse GetFundStatistics();

        /// <summary>
        /// Routed as gethourcalctypes but declared as GetStatHourCountTypesList, and it returns its
        /// own response type.
        /// </summary>
        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/ta/statistics/gethourcalctypes")]
        StatHourCountTypesResponse GetStatHourCountTypesList();


        /// <summary>
        /// Save and delete share StatisticsServiceRequest, so the route alone picks the action.
        /// </summary>
        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/ta/statistics/save")]
        StatisticsServiceResponse StatisticSave(StatisticsServiceRequest request);

        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/ta/statistics/delete")]
        StatisticsServiceResponse StatisticDelete(StatisticsServiceRequest request);


        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/ta/statistics/getallstaticons")]
        GetStatisticsIconsResponse GetAllStatIcons();

        /// <summary>
        /// The group routes use their own request and response pair, apart from the
        /// single-statistic types.
        /// </summary>
        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/ta/statistics/getstatisticsgroups")]
        StatisticsServiceGroupsResponse GetStatisticsGroups();

        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/ta/statistics/savestatisticsgroup")]
        StatisticsServiceGroupsResponse SaveStatisticsGroup(StatisticsServiceGroupsRequest request);

        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/ta/statistics/deletestatisticsgroup")]
        StatisticsServiceGroupsResponse DeleteStatisticsGroup(StatisticsServiceGroupsRequest request);



        /// <summary>
        /// The EBol operations leave out XmlSerializerFormat and set JSON, so they serialize
        /// through the data contract serializer rather than XmlSerializer. Their types must be
        /// shaped for that serializer.
        /// </summary>
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/EBol/Statistics/GetAllReasonStatistics", ResponseFormat = WebMessageFormat.Json)]
        StatisticsServiceEBolResponse GetAllEBolReasonStatistics();

        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/EBol/Statistics/AddSaveReasonStatistics", ResponseFormat = WebMessageFormat.Json)]
        StatisticsServiceEBolResponse AddSaveEBolReasonStatistics(StatisticsServiceEBolRequest request);
    }
}
