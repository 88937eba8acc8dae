/*
 * Holds one slide's content: its ink wrapped for serialization, lists of images and regions, and
 * the bornat number, which the constructor fills in.
 */
using System;
using System.Collections.Generic;
using Microsoft.Ink;

namespace ValroRia
{
    [Serializable()] //has to be serializable to save
    public class Slide
    {
        public SerializableInk slideInk;
        public List<SlideImg> imgList;
        public List<BPRegion> regions;
        public int bornat;		//ID

        public Slide(int bornat)
        {
            this.bornat = bornat;
            // Every new slide starts with empty ink and empty image and region lists, never null.
            slideInk = new SerializableInk(new Ink());
            imgList = new List<SlideImg>();
            regions = new List<BPRegion>();
        }
    }
	
}
