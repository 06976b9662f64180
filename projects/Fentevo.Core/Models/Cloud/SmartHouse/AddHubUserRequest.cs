using System;
using System.Collections.Generic;
using Fentevo.Domain;

namespace Fentevo.Models.Cloud.SmartHouse;

/// <summary>
/// A local hub user sent by the app (smAddUser): the person, the cards, the role and the rights
/// on layouts. MqttClientId is the app's client, stored as the user's ExternalId.
/// </summary>
public class AddHubUserRequest
{
    public string Firstname { get; set; }

    public string Lastname { get; set; }

    public string Email { get; set; }

    public string Comment { get; set; }

    public string MqttClientId { get; set; }

    public DateTime ValidFrom { get; set; }

    public DateTime ValidTo { get; set; }

    public AdminRight.ObjectTypeEnum UserRole { get; set; }

    public List<UserCard> Cards { get; set; } = new();

    public List<UserRight> LayoutUserRights { get; set; } = new();
}

/// <summary>
/// An existing hub user edited by the app (smEditUser), named by its Id.
/// </summary>
public class EditHubUserRequest : AddHubUserRequest
{
    public int Id { get; set; }
}
