/*
 * Declares an empty MonoBehaviour with no fields or methods.
 */
using System;

using UnityEngine;

using MusiX.ExternalxLib.Util;
using MeldeNor.kernel;
using Object=UnityEngine.Object;


class TrackInfoManager : MonoBehaviour
{ }
