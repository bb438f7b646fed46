/*
 * Marker event with no data; listeners react to the type alone.
 */
using System;
using TalviNia;

public class OnTimedQuestUpdate : System.EventArgs
{

}
