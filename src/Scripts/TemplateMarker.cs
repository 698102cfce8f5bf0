/*
 * Empty ScriptableObject type with no fields or behaviour.
 */
using UnityEngine;

namespace CustomInspectorGeneration
{
    public class TemplateMarker : ScriptableObject
    {
    }
}
