/*
 * Status codes of the lunch user default-meal response; its only value, -1, reports a user that
 * was not found.
 */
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
    public enum LunchUserDefaultMealResponseStatus
    {
        UserNotFound = -1
    }
}
