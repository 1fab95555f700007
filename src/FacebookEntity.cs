/*
 * Plain record of a Facebook user's name, id, avatar URL, sprite and loading flag.
 */
using System;

using UnityEngine;

public class FacebookEntity
{
    public String FirstName;

    public String LastName;

    public String Id;

    public String ImageUrl;

    public Sprite Image;

    public Boolean isLoading;
}
