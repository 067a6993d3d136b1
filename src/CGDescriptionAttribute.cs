using System;
using System.Resources;
using System.ComponentModel;


namespace TalvoVik
{
  [AttributeUsage(AttributeTargets.All)]
  internal sealed class CGDescriptionAttribute : DescriptionAttribute
  {
    private bool m_replaced = false;
    private Type m_classType;

    //  Description to be loaded from resources
    public override string Description
    {
      get
      { //replace the description with the resource string once
        // Only the first read looks up the resource. Later reads return the stored replacement.
        if (!m_replaced)
        {
          //  Load the description
          m_replaced = true;
      
            // base.Description still returns the constructor text here, and that text is the key
            // looked up for m_classType.
            DescriptionValue = CGResource.GetString(m_classType, base.Description);
       
          
        }
          
     //return it from the base class
        return base.Description;
      }
    }

    //  Construct a new description with the given class and resource
    public CGDescriptionAttribute(Type classType, string description)
        : base(description)
    {
      //remember our class to lookup up the resource string out the Description
      m_classType = classType;
    }
  }
}
