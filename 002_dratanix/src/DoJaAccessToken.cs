namespace dratanix {
    using System;
    using dratanix;
    using nsj;
    using nstu;
    using Microsoft.VisualC;
    
    
    // DoJaAccessToken
    public class DoJaAccessToken : nsj.Object {
        
        // メソッド : public void DoJaAccessToken();
        public DoJaAccessToken() {
        }
    }
}
