/*
 * Plain record of a player's server data: episode ids, sid, petition flags, received and sent
 * flags with booster lists, and per-level score and stars.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class ServerEntity
{
    public List<Int32> episodes = new List<Int32> ();

    public String sid;

    public Petition petition;

    public Received received;

    public Sended sended;

    public List<Level> levelsHistory = new List<Level> ();

    /// <summary>
    /// The nested types are structs, so reading one out of a field gives a copy.
    /// </summary>
    public struct Petition
    {
        public Boolean life;

        public Boolean episode;
    }

    public struct Received
    {
        public Boolean life;

        public List<Int32> boosters;
    }

    public struct Sended
    {
        public Boolean life;

        public List<Int32> boosters;
    }

    public struct Level
    {
        public long scores;

        public Int32 stars;
    }

}
