using System;
using System.Linq;
using System.Web;
using Fentevo.DAL;
using Fentevo.Domain;
using Fentevo.Models;
using Fentevo.Rest.Shared.Responses;
using PelmeRia;
using System.ServiceModel.Activation;
using Fentevo.Application.Services;
using Fentevo.Rest.Services.Timetables;

namespace Fentevo.Rest.Services.Apps.Lunch
{
    #region ILunchService

    /// <summary>
    /// Definers the contract for request/response services, who manage LUNCH.
    /// </summary>
    [System.ServiceModel.ServiceContract]
    interface ILunchService
    {

        /// <summary>
        /// Definers the applied menu action.
        /// </summary>
        [System.ServiceModel.XmlSerializerFormat]
        [System.ServiceModel.OperationContract(Action = "POST")]
        [System.ServiceModel.Web.WebInvoke(UriTemplate = "/apps/lunch/saveservedlunch",
            ResponseFormat = System.ServiceModel.Web.WebMessageFormat.Xml,
            BodyStyle = System.ServiceModel.Web.WebMessageBodyStyle.Bare,
            RequestFormat = System.ServiceModel.Web.WebMessageFormat.Xml)]
        LunchMenuServedResponse SaveServedLunch(LunchMenuServedRequest request);

        /// <summary>
        /// Retrives all location menues for speciefied day.
        /// </summary>
        [System.ServiceModel.XmlSerializerFormat]
        [System.ServiceModel.OperationContract(Action = "POST")]
        [System.ServiceModel.Web.WebInvoke(UriTemplate = "/apps/lunch/getmenues",
            ResponseFormat = System.ServiceModel.Web.WebMessageFormat.Xml,
            BodyStyle = System.ServiceModel.Web.WebMessageBodyStyle.Bare,
            RequestFormat = System.ServiceModel.Web.WebMessageFormat.Xml)]
        LunchGetMenuesResponse GetMenues(LunchGetMenuesRequest request);

        /// <summary>
        /// Retrives all menu IDs ordered by user in specified location on specified day.
        /// </summary>
        [System.ServiceModel.XmlSerializerFormat]
        [System.ServiceModel.OperationContract(Action = "POST")]
        [System.ServiceModel.Web.WebInvoke(UriTemplate = "/apps/lunch/getorderedmenuids",
            ResponseFormat = System.ServiceModel.Web.WebMessageFormat.Xml,
            BodyStyle = System.ServiceModel.Web.WebMessageBodyStyle.Bare,
            RequestFormat = System.ServiceModel.Web.WebMessageFormat.Xml)]
        LunchGetOrderedMenuIdsResponse GetOrderedMenuIds(LunchGetMenuesRequest request);

        /// <summary>
        /// Retrieves order time intervals for specified location.
        /// </summary>
        [System.ServiceModel.XmlSerializerFormat]
        [System.ServiceModel.OperationContract(Action = "POST")]
        [System.ServiceModel.Web.WebInvoke(UriTemplate = "/apps/lunch/getplaceintervals",
            ResponseFormat = System.ServiceModel.Web.WebMessageFormat.Xml,
            BodyStyle = System.ServiceModel.Web.WebMessageBodyStyle.Bare,
            RequestFormat = System.ServiceModel.Web.WebMessageFormat.Xml)]
        IntervalsListLunchServiceResponse GetPlaceIntervals(LunchGetLocationIntervalsRequest request);

        /// <summary>
        /// Saves meals selections made by user.
        /// </summary>
        [System.ServiceModel.XmlSerializerFormat]
        [System.ServiceModel.OperationContract(Action = "POST")]
        [System.ServiceModel.Web.WebInvoke(UriTemplate = "/apps/lunch/ordermenu",
            ResponseFormat = System.ServiceModel.Web.WebMessageFormat.Xml,
            BodyStyle = System.ServiceModel.Web.WebMessageBodyStyle.Bare,
            RequestFormat = System.ServiceModel.Web.WebMessageFormat.Xml)]
        LunchGetOrderedMenuIdsResponse OrderMenu(LunchMenuOrderRequest request);

        /// <summary>
        /// Retrieves lunch working hours for specified time range.
        /// </summary>
        [System.ServiceModel.XmlSerializerFormat]
        [System.ServiceModel.OperationContract(Action = "POST")]
        [System.ServiceModel.Web.WebInvoke(UriTemplate = "/apps/lunch/getschedules",
            ResponseFormat = System.ServiceModel.Web.WebMessageFormat.Xml,
            BodyStyle = System.ServiceModel.Web.WebMessageBodyStyle.Bare,
            RequestFormat = System.ServiceModel.Web.WebMessageFormat.Xml)]
        LunchGetSchedulesResponse GetSchedulesForLocation(LunchGetSchedulesRequest request);

        /// <summary>
        /// Retrieves list of all LunchLocationsSettings
        /// </summary>
        [System.ServiceModel.XmlSerializerFormat]
        [System.ServiceModel.OperationContract(Action = "POST")]
        [System.ServiceModel.Web.WebInvoke(UriTemplate = "/apps/lunch/getlunchlocationssettings",
            ResponseFormat = System.ServiceModel.Web.WebMessageFormat.Xml,
            BodyStyle = System.ServiceModel.Web.WebMessageBodyStyle.Bare,
            RequestFormat = System.ServiceModel.Web.WebMessageFormat.Xml)]
        LunchLocationSettingsResponse GetLunchLocationSettings(LunchLocationSettingsRequest request);

        /// <summary>
        /// Retrieves list of available menu items,
        /// </summary>
        [System.ServiceModel.XmlSerializerFormat]
        [System.ServiceModel.OperationContract(Action = "POST")]
        [System.ServiceModel.Web.WebInvoke(UriTemplate = "/apps/lunch/getlunchlocationmenutypes",
            ResponseFormat = System.ServiceModel.Web.WebMessageFormat.Xml,
            BodyStyle = System.ServiceModel.Web.WebMessageBodyStyle.Bare,
            RequestFormat = System.ServiceModel.Web.WebMessageFormat.Xml)]
        LunchLocationSettingsResponse GetLunchLocationMenuTypes(LunchLocationSettingsRequest request);

        /// <summary>
        /// Retrieves last user's order list for determined location and date.
        /// </summary>
        [System.ServiceModel.XmlSerializerFormat]
        [System.ServiceModel.OperationContract(Action = "POST")]
        [System.ServiceModel.Web.WebInvoke(UriTemplate = "/apps/lunch/getuserlastorder",
            ResponseFormat = System.ServiceModel.Web.WebMessageFormat.Xml,
            BodyStyle = System.ServiceModel.Web.WebMessageBodyStyle.Bare,
            RequestFormat = System.ServiceModel.Web.WebMessageFormat.Xml)]
        LunchGetUserLastOrderResponse GetUserLastOrder(LunchGetUserLastOrderRequest request);

        /// <summary>
        /// Retrieves list of available visitors.
        /// </summary>
        [System.ServiceModel.XmlSerializerFormat]
        [System.ServiceModel.OperationContract(Action = "POST")]
        [System.ServiceModel.Web.WebInvoke(UriTemplate = "/apps/lunch/getguests",
            ResponseFormat = System.ServiceModel.Web.WebMessageFormat.Xml,
            BodyStyle = System.ServiceModel.Web.WebMessageBodyStyle.Bare,
            RequestFormat = System.ServiceModel.Web.WebMessageFormat.Xml)]
        LunchGuestsResponse GetLunchGuests(LunchGuestsRequest request);

        /// <summary>
        /// Saves visitor settings.
        /// </summary>
        [System.ServiceModel.XmlSerializerFormat]
        [System.ServiceModel.OperationContract(Action = "POST")]
        [System.ServiceModel.Web.WebInvoke(UriTemplate = "/apps/lunch/addlunchguest",
            ResponseFormat = System.ServiceModel.Web.WebMessageFormat.Xml,
            BodyStyle = System.ServiceModel.Web.WebMessageBodyStyle.Bare,
            RequestFormat = System.ServiceModel.Web.WebMessageFormat.Xml)]
        LunchGuestsResponse AddLunchGuest(LunchGuestsRequest request);

        /// <summary>
        /// Saves visitor settings.
        /// </summary>
        [System.ServiceModel.XmlSerializerFormat]
        [System.ServiceModel.OperationContract(Action = "POST")]
        [System.ServiceModel.Web.WebInvoke(UriTemplate = "/apps/lunch/updatelunchguest",
            ResponseFormat = System.ServiceModel.Web.WebMessageFormat.Xml,
            BodyStyle = System.ServiceModel.Web.WebMessageBodyStyle.Bare,
            RequestFormat = System.ServiceModel.Web.WebMessageFormat.Xml)]
        LunchGuestsResponse UpdateLunchGuest(LunchGuestsRequest request);

        /// <summary>
        /// Removes visitor settings.
        /// </summary>
        [System.ServiceModel.XmlSerializerFormat]
        [System.ServiceModel.OperationContract(Action = "POST")]
        [System.ServiceModel.Web.WebInvoke(UriTemplate = "/apps/lunch/removelunchguest",
            ResponseFormat = System.ServiceModel.Web.WebMessageFormat.Xml,
            BodyStyle = System.ServiceModel.Web.WebMessageBodyStyle.Bare,
            RequestFormat = System.ServiceModel.Web.WebMessageFormat.Xml)]
        LunchGuestsResponse RemoveLunchGuest(LunchGuestsRequest request);

        /// <summary>
        /// Retrieves list of GUESTS for specified location.
        /// </summary>
        [System.ServiceModel.XmlSerializerFormat]
        [System.ServiceModel.OperationContract(Action = "POST")]
        [System.ServiceModel.Web.WebInvoke(UriTemplate = "/apps/lunch/getguestsforlocation",
            ResponseFormat = System.ServiceModel.Web.WebMessageFormat.Xml,
            BodyStyle = System.ServiceModel.Web.WebMessageBodyStyle.Bare,
            RequestFormat = System.ServiceModel.Web.WebMessageFormat.Xml)]
        LunchGuestsResponse GetLunchGuestsForLocation(LunchGuestsRequest request);

        /// <summary>
        /// Retrieves list of dates of new changes for lunch users
        /// </summary>
        [System.ServiceModel.XmlSerializerFormat]
        [System.ServiceModel.OperationContract(Action = "POST")]
        [System.ServiceModel.Web.WebInvoke(UriTemplate = "/apps/lunch/getlunchdates",
            ResponseFormat = System.ServiceModel.Web.WebMessageFormat.Xml,
            BodyStyle = System.ServiceModel.Web.WebMessageBodyStyle.Bare,
            RequestFormat = System.ServiceModel.Web.WebMessageFormat.Xml)]
        LunchDaysResponse GetLunchDates(LunchDaysRequest request);

        /// <summary>
        /// Retrieves the status of meals corresponding to the selected dates.
        /// </summary>
        [System.ServiceModel.XmlSerializerFormat]
        [System.ServiceModel.OperationContract(Action = "POST")]
        [System.ServiceModel.Web.WebInvoke(UriTemplate = "/apps/lunch/getlunchmealoverview",
            ResponseFormat = System.ServiceModel.Web.WebMessageFormat.Xml,
            BodyStyle = System.ServiceModel.Web.WebMessageBodyStyle.Bare,
            RequestFormat = System.ServiceModel.Web.WebMessageFormat.Xml)]
        LunchMealsStatusResponse GetLunchMealOverview(LunchMealsStatusRequest request);

        /// <summary>
        /// Service to get list of lunch users.
        /// </summary>
        [System.ServiceModel.XmlSerializerFormat]
        [System.ServiceModel.OperationContract(Action = "POST")]
        [System.ServiceModel.Web.WebInvoke(UriTemplate = "/apps/lunch/getlunchusers",
            ResponseFormat = System.ServiceModel.Web.WebMessageFormat.Xml,
            BodyStyle = System.ServiceModel.Web.WebMessageBodyStyle.Bare,
            RequestFormat = System.ServiceModel.Web.WebMessageFormat.Xml)]
        LunchUsersResponse GetLunchUsers();

        /// <summary>
        /// Service to get list of lunch user changes for specified days.
        /// </summary>
        [System.ServiceModel.XmlSerializerFormat]
        [System.ServiceModel.OperationContract(Action = "POST")]
        [System.ServiceModel.Web.WebInvoke(UriTemplate = "/apps/lunch/getlunchuserchanges",
            ResponseFormat = System.ServiceModel.Web.WebMessageFormat.Xml,
            BodyStyle = System.ServiceModel.Web.WebMessageBodyStyle.Bare,
            RequestFormat = System.ServiceModel.Web.WebMessageFormat.Xml)]
        LunchUsersResponse GetLunchUserChanges(LunchDaysRequest request);

        /// <summary>
        /// Service to get list of Fentevo users who have a lunch right.
        /// </summary>
        [System.ServiceModel.OperationContract(Action = "POST")]
        [System.ServiceModel.Web.WebInvoke(UriTemplate = "/Apps/Lunch/GetLunchUsersByRight",
            ResponseFormat = System.ServiceModel.Web.WebMessageFormat.Json)]
        LunchUsersResponse GetLunchUsersByRight();

        /// <summary>
        /// Service for changing selected meals from third application.
        /// </summary>
        [System.ServiceModel.OperationContract(Action = "POST")]
        [System.ServiceModel.Web.WebInvoke(UriTemplate = "/Apps/Lunch/ChangeSelectedMeals",
            ResponseFormat = System.ServiceModel.Web.WebMessageFormat.Json)]
        LunchGetOrderedMenuIdsResponse ChangeSelectedMeals(LunchMenuOrderRequest request);

        /// <summary>
        /// Service to get default user meals.
        /// </summary>
        [System.ServiceModel.OperationContract(Action = "POST")]
        [System.ServiceModel.Web.WebInvoke(UriTemplate = "/Apps/Lunch/GetDefaultMealsForUser",
            ResponseFormat = System.ServiceModel.Web.WebMessageFormat.Json)]
        LunchUserDefaultMealsResponse GetDefaultMealsForUser(LunchUserDefaultMealsRequest request);

        /// <summary>
        /// Service to save user default meals.
        /// </summary>
        [System.ServiceModel.OperationContract(Action = "POST")]
        [System.ServiceModel.Web.WebInvoke(UriTemplate = "/Apps/Lunch/SaveUserDefaultMeals",
            ResponseFormat = System.ServiceModel.Web.WebMessageFormat.Json)]
        LunchUserDefaultMealsResponse SaveUserDefaultMeals(LunchUserDefaultMealsRequest request);

        /// <summary>
        /// Service to get selected user meals.
        /// </summary>
        [System.ServiceModel.OperationContract(Action = "POST")]
        [System.ServiceModel.Web.WebInvoke(UriTemplate = "/Apps/Lunch/GetLunchUsersSelectedMeals",
            ResponseFormat = System.ServiceModel.Web.WebMessageFormat.Json)]
        LunchUserSelectedMealsResponse GetLunchUsersSelectedMeals(LunchUserSelectedMealsRequest request);

        /// <summary>
        /// Service to get selected visitor meals.
        /// </summary>
        [System.ServiceModel.OperationContract(Action = "POST")]
        [System.ServiceModel.Web.WebInvoke(UriTemplate = "/Apps/Lunch/GetVisitorSelectedMeals",
            ResponseFormat = System.ServiceModel.Web.WebMessageFormat.Json)]
        LunchUserSelectedMealsResponse GetVisitorSelectedMeals(LunchUserSelectedMealsRequest request);
    }

    #endregion
}
