/*
 * Plain record of a message's id, sid, item, type and text.
 */
using System;

using UnityEngine;

public class MessageEntity
{
    public Int32 id;

    public String sid;

    public Int32 item;

    public Int32 type;

    public String text;
}
