/*
 * Empty plain C# class, not a component, with no members.
 */
using UnityEngine;

public class DynamoDB
{
}
