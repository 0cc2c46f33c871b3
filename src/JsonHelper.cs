/*
 * Declares an empty class with no fields or methods.
 */
using UnityEngine;

using LuaInterface;
using SLua;
using SimpleFramework;

public class JsonHelper
{

}
