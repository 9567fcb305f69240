/*
 * A signal payload that carries an analytics action and its category as two strings.
 */
using System;
using UnityEngine;
using Zenject;

namespace Game.Managers.AsyncManager
{
    public class SimpleAnalyticsSignal
    {
        public string Action;
        public string Category;
    }
}
