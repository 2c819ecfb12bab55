/*
 * Defines two notification kinds, Property and List.
 */
using Brimerel.Chromeleon.Sdk.Data.Collections;
using Brimerel.Chromeleon.Sdk.Interfaces.Common.Collections;
using Brimerel.Chromeleon.Sdk.Interfaces.Data;

namespace Brimerel.Chromeleon.Sdk.Utilities
{
  enum NotificationType
  {
    Property,
    List
  }
}
